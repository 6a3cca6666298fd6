using UnityEngine;

/// <summary>
/// Mobile settings row for the on-screen HUD layout scale saved under LAYOUT_SCALE (1 when never
/// set). The arrows step through scales and stop at both ends. The value is written as soon as it
/// changes, because the HUDs read it every frame (UIPlayerHUD_Mobile, CustomHud).
/// </summary>
public class GUIListLayoutScale : GUIList_Mobile
{
    public float[] scales = { 1f, 1.25f, 1.5f };

    public static float GetLayoutScale()
    {
        return NorbeVexPlayerPrefs.GetFloat(GlobalConstant.LAYOUT_SCALE, 1f);
    }

    /// <summary>
    /// A saved scale the list does not hold counts as the first one.
    /// </summary>
    private void OnEnable()
    {
        index = Mathf.Max(0, System.Array.IndexOf(scales, GetLayoutScale()));
        Show();
    }

    public override void Save()
    {
        NorbeVexPlayerPrefs.SetFloat(GlobalConstant.LAYOUT_SCALE, scales[index]);
    }

    public override void Reset()
    {
        Set(Mathf.Max(0, System.Array.IndexOf(scales, 1f)));
        base.Reset();
    }

    public override void PreviousItem()
    {
        Set(Mathf.Max(0, index - 1));
        base.PreviousItem();
    }

    public override void NextItem()
    {
        Set(Mathf.Min(scales.Length - 1, index + 1));
        base.NextItem();
    }

    private void Set(int newIndex)
    {
        index = newIndex;
        Save();
        Show();
    }

    private void Show()
    {
        listText.text = Mathf.RoundToInt(scales[index] * 100f) + "%";
    }
}
