/*
 * Saves player settings through the player-prefs wrapper under keys from GlobalConstant. The
 * frame-rate and resolution setters also apply the change at once. The getters return the stored
 * value, or the GlobalConstant default when nothing is stored.
 */
using NorbeVex;
using UnityEngine;

public static class SettingManager
{


    /// <summary>
    /// 設置瞄準風格
    /// </summary>
    public static void SetAimStyle(int index)
    {
        NorbeVexPlayerPrefs.SetInt(GlobalConstant.ASSIST_AIM_STYLE, index);
    }
    public static void SetAimStyle_Mobile(bool isAutoAim)
    {
        NorbeVexPlayerPrefs.SetBool(GlobalConstant.IS_AUTO_AIM_MOBILE, isAutoAim);
    }

    public static bool GetFrameRate_Moblie()
    {
        return NorbeVexPlayerPrefs.GetBool(GlobalConstant.IS_HIGH_FRAME_RATE, GlobalConstant.Setting_IsHighFrameRate_Default);
    }
    /// <summary>
    /// true - 60 FPS, false - 30 FPS
    /// </summary>
    public static void SetFrameRate_Moblie(bool value)
    {
        NorbeVexPlayerPrefs.SetBool(GlobalConstant.IS_HIGH_FRAME_RATE, value);
        // Applied at once as well as saved.
        Application.targetFrameRate = value ? 60 : 30;
    }

    public static bool GetResolution_Moblie()
    {
        return NorbeVexPlayerPrefs.GetBool(GlobalConstant.IS_HIGH_RESOLUTION, GlobalConstant.Setting_IsHighResolution_Default);
    }
    /// <summary>
    /// ture - HighResolution, false - LowResolution
    /// </summary>
    public static void SetResolution_Mobile(bool value)
    {
        NorbeVexPlayerPrefs.SetBool(GlobalConstant.IS_HIGH_RESOLUTION, value);
        // Saved first, then the resolution is switched immediately through MobileResolution.
        MobileResolution.SetResolution(value);
    }
}
