using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Settings row for a volume from 0 to 1 saved under key (music, sound effects, camera shake),
/// moved in steps of 0.1 and shown as 0 to 10. The new volume is heard or felt at once: music and
/// sound go to their mixers as BGMManager and SFXManager apply the saved volumes, shake to
/// CameraShakeController.ShakeVolume.
/// </summary>
public class GUIListVolume : GUIList
{
    public string key;

    /// <summary>
    /// The value a key has while nothing is saved under it.
    /// </summary>
    private static readonly Dictionary<string, float> Defaults = new Dictionary<string, float>
    {
        { GlobalConstant.BGM_VOLUME, GlobalConstant.Setting_BGMVolume_Default },
        { GlobalConstant.SFX_VOLUME, GlobalConstant.Setting_SFXVolume_Default },
        { GlobalConstant.SHAKE_VOLUME, GlobalConstant.Setting_ShakeVolume_Default },
    };

    private float volume;

    private void OnEnable()
    {
        volume = NorbeVexPlayerPrefs.GetFloat(key, Defaults[key]);
        Show();
    }

    public override void Save()
    {
        NorbeVexPlayerPrefs.SetFloat(key, volume);
    }

    public override void Reset()
    {
        Set(Defaults[key]);
    }

    /// <summary>
    /// The volume stops at 0 and at 1.
    /// </summary>
    public override void PreviousItem()
    {
        Set(volume - 0.1f);
    }

    public override void NextItem()
    {
        Set(volume + 0.1f);
    }

    private void Set(float value)
    {
        volume = Mathf.Clamp01(Mathf.Round(value * 10f) / 10f);
        Show();
        if (key == GlobalConstant.BGM_VOLUME)
        {
            BGMManager.SharedInstance.SetVolume(volume);
        }
        else if (key == GlobalConstant.SFX_VOLUME)
        {
            // The UI mixer follows the same setting as the sound effects.
            SFXManager.SharedInstance.SetSfxVolume(volume);
            SFXManager.SharedInstance.SetUIVolume(volume);
        }
        else if (key == GlobalConstant.SHAKE_VOLUME)
        {
            CameraShakeController.ShakeVolume = volume;
        }
    }

    private void Show()
    {
        listText.text = Mathf.RoundToInt(volume * 10f).ToString();
    }
}
