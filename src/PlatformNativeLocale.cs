/*
 * Reports the country as the name of the current system region.
 */
using System.Globalization;


public class PlatformNativeLocale
{
	public static string GetCountry()
	{
		return RegionInfo.CurrentRegion.Name;
	}
}
