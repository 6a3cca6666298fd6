/*
 * Language data flags on distinct bits 1, 2 and 4, combinable with bitwise OR.
 */
namespace I2.Loc
{
	public enum eLanguageDataFlags
	{
		DISABLED		= 0x01,
		KEEP_LOADED		= 0x02,
		NOT_LOADED		= 0x04
	}
}
