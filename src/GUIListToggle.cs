using System.Collections.Generic;
using I2.Loc;
using UnityEngine;

/// <summary>
/// Settings row that turns the bool setting saved under key on or off (joystick vibration,
/// weather, post-processing, fullscreen, vsync). Either arrow flips it. Fullscreen and vsync take
/// effect at once, as SplashScene applies them at launch; the others are read where the game uses
/// them.
/// </summary>
public class GUIListToggle : GUIList
{
    public string key;
    public string onTerm = "menu_label_on";
    public string offTerm = "menu_label_off";

    /// <summary>
    /// The value a key has while nothing is saved under it.
    /// </summary>
    private static readonly Dictionary<string, bool> Defaults = new Dictionary<string, bool>
    {
        { GlobalConstant.IS_JOYSTICK_VIBRATE, GlobalConstant.Setting_IsJoystickVibrate_Default },
        { GlobalConstant.IS_POST_PROCESS, GlobalConstant.Setting_IsPostProcess_Default },
        { GlobalConstant.IS_V_SYNC, GlobalConstant.Setting_IsVSync_Default },
        { GlobalConstant.IS_WEATHER, GlobalConstant.Setting_IsWeather_Default },
        { GlobalConstant.SCREEN_FULL, GlobalConstant.Setting_IsFullScreen_Default },
    };

    private bool isOn;

    private void OnEnable()
    {
        isOn = NorbeVexPlayerPrefs.GetBool(key, Defaults[key]);
        Show();
    }

    public override void Save()
    {
        NorbeVexPlayerPrefs.SetBool(key, isOn);
    }

    public override void Reset()
    {
        Set(Defaults[key]);
    }

    public override void PreviousItem()
    {
        Set(!isOn);
    }

    public override void NextItem()
    {
        Set(!isOn);
    }

    private void Set(bool value)
    {
        isOn = value;
        Show();
        if (key == GlobalConstant.IS_V_SYNC)
        {
            QualitySettings.vSyncCount = value ? 1 : 0;
        }
        else if (key == GlobalConstant.SCREEN_FULL)
        {
            Screen.SetResolution(Screen.width, Screen.height, value);
        }
    }

    private void Show()
    {
        listText.text = LocalizationManager.GetTranslation(isOn ? onTerm : offTerm);
    }
}
