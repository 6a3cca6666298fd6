using I2.Loc;

/// <summary>
/// Settings row for the controller's assist-aim style saved under ASSIST_AIM_STYLE: 0 and 1 aim in
/// a 15 or 45 degree cone, 2 aims on its own (PlayerController). The prefab lists the styles and
/// their terms; the arrows go round them. PlayerController reads the style each time it aims.
/// </summary>
public class GUIListAimStyle : GUIList
{
    public int[] styles = { 0, 1, 2 };
    public string[] terms;

    private void OnEnable()
    {
        index = IndexOf(NorbeVexPlayerPrefs.GetInt(GlobalConstant.ASSIST_AIM_STYLE, GlobalConstant.Setting_AssistAimStyle_Default));
        Show();
    }

    public override void Save()
    {
        SettingManager.SetAimStyle(styles[index]);
    }

    public override void Reset()
    {
        index = IndexOf(GlobalConstant.Setting_AssistAimStyle_Default);
        Show();
    }

    public override void PreviousItem()
    {
        index = (index + styles.Length - 1) % styles.Length;
        Show();
    }

    public override void NextItem()
    {
        index = (index + 1) % styles.Length;
        Show();
    }

    /// <summary>
    /// A style the list does not hold counts as the first one.
    /// </summary>
    private int IndexOf(int style)
    {
        return System.Math.Max(0, System.Array.IndexOf(styles, style));
    }

    private void Show()
    {
        listText.text = LocalizationManager.GetTranslation(terms[index]);
    }
}
