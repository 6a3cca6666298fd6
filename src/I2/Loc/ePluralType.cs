/*
 * Plural categories implicitly numbered 0 to 5, with Zero as the default value.
 */
namespace I2.Loc
{
	public enum ePluralType
	{
		Zero,	
		One,	
		Two,	
		Few,	
		Many,	
		Plural
	}
}
