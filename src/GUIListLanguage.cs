using System.Collections.Generic;
using I2.Loc;

/// <summary>
/// Settings row for the game's language: the arrows go round the languages the game has, and the
/// chosen one is applied to the whole UI at once, as EmptyScene applies the saved one at launch.
/// </summary>
public class GUIListLanguage : GUIList
{
    private List<string> languages;

    private void OnEnable()
    {
        languages = LocalizationManager.GetAllLanguages();
        index = System.Math.Max(0, languages.IndexOf(LocalizationManager.CurrentLanguage));
        Show();
    }

    public override void Save()
    {
        NorbeVexPlayerPrefs.SetString(GlobalConstant.LANGUAGE, languages[index]);
    }

    /// <summary>
    /// Back to the first launch's choice: the device language if the game has it, else the first.
    /// </summary>
    public override void Reset()
    {
        Set(System.Math.Max(0, languages.IndexOf(LocalizationManager.GetCurrentDeviceLanguage())));
    }

    public override void PreviousItem()
    {
        Set((index + languages.Count - 1) % languages.Count);
    }

    public override void NextItem()
    {
        Set((index + 1) % languages.Count);
    }

    private void Set(int newIndex)
    {
        index = newIndex;
        LocalizationManager.CurrentLanguage = languages[index];
        Show();
    }

    private void Show()
    {
        listText.text = languages[index];
    }
}
