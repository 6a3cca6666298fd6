/*
 * Byte-backed flags on distinct bits 0x01 and 0x02, so they can be combined bitwise.
 */
namespace I2.Loc
{
	public enum TranslationFlag : byte
	{
		Normal = 0x01,
		AutoTranslated = 0x02
	}
}
