/*
 * Spreadsheet update modes numbered 0 to 3; None is the default zero value.
 */
namespace I2.Loc
{
	public enum eSpreadsheetUpdateMode
	{
		None,
		Replace,
		Merge,
		AddNewTerms
	}
}
