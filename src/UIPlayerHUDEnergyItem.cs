/*
 * Updates an energy bar's fill and, when it goes from below 1 to full, punches the item's scale
 * and plays the optional sound.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UIPlayerHUDEnergyItem : MonoBehaviour
{
    public Image bar;

    public SoundMod maxSoundMod;
    public void SetValue(float value)
    {
        if (bar.fillAmount < 1 && value >= 1)
        {
            transform.DOPunchScale(Vector3.one * 0.2f, 0.1f, 10, 1);
            if (maxSoundMod != null)
            {
                maxSoundMod.Play();
            }
        }
        bar.fillAmount = value;
    }
}
