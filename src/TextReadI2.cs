/*
 * Translates a term made of I2 terms joined by '#', one translation per line, e.g. "A#B" gives A's
 * translation, a newline, then B's.
 */
using I2.Loc;

public class TextReadI2 : ITextRead
{
    private string term;

    public TextReadI2(string term)
    {
        this.term = term;
    }

    public string GetText()
    {
        string[] split = term.Split('#');
        string result = LocalizationManager.GetTranslation(split[0]);
        for (int i = 1; i < split.Length; i++)
        {
            result += "\n";
            result += LocalizationManager.GetTranslation(split[i]);
        }
        return result;

    }
}
