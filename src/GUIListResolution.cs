using UnityEngine;

/// <summary>
/// Settings row for the window size, saved under SCREEN_WIDTH and SCREEN_HEIGHT. The prefab lists
/// the sizes (widths[i] by heights[i]); the arrows go round them and the screen takes the new size
/// at once, keeping its fullscreen mode, as SplashScene applies the saved size at launch.
/// </summary>
public class GUIListResolution : GUIList
{
    public int[] widths;
    public int[] heights;

    /// <summary>
    /// A screen size the list does not hold leaves index at -1 until an arrow picks a listed one.
    /// </summary>
    private void OnEnable()
    {
        index = -1;
        for (int i = 0; i < widths.Length; i++)
        {
            if (widths[i] == Screen.width && heights[i] == Screen.height)
            {
                index = i;
            }
        }
        Show();
    }

    public override void Save()
    {
        NorbeVexPlayerPrefs.SetInt(GlobalConstant.SCREEN_WIDTH, Screen.width);
        NorbeVexPlayerPrefs.SetInt(GlobalConstant.SCREEN_HEIGHT, Screen.height);
    }

    /// <summary>
    /// No default size is saved anywhere; reset takes the largest listed one, the last.
    /// </summary>
    public override void Reset()
    {
        Set(widths.Length - 1);
    }

    public override void PreviousItem()
    {
        Set(index <= 0 ? widths.Length - 1 : index - 1);
    }

    public override void NextItem()
    {
        Set((index + 1) % widths.Length);
    }

    private void Set(int newIndex)
    {
        index = newIndex;
        Screen.SetResolution(widths[index], heights[index], Screen.fullScreen);
        Show();
    }

    private void Show()
    {
        listText.text = Screen.width + " x " + Screen.height;
    }
}
