/// <summary>
/// The on-screen HUD layout scale chosen in the mobile settings (saved under LAYOUT_SCALE); 1 when
/// never set.
/// </summary>
public static class GUIListLayoutScale
{
    public static float GetLayoutScale()
    {
        return NorbeVexPlayerPrefs.GetFloat(GlobalConstant.LAYOUT_SCALE, 1f);
    }
}
