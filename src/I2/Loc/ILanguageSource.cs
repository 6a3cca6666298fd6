/*
 * Lets an implementer expose a readable and writable LanguageSourceData through one property.
 */
namespace I2.Loc
{
	public interface ILanguageSource
	{
		LanguageSourceData SourceData {get;set;}
	}
}
