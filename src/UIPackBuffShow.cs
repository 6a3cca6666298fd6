using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Chip icon with its level, used by the level-up pop-ups (over a player when a looted chip merges,
/// and on the pack screen).
/// </summary>
public class UIPackBuffShow : MonoBehaviour
{
    public Image icon;
    public Text levelText;

    /// <summary>
    /// className is the chip's WeaponBuff class, which names its texture in
    /// Textures/WeaponBuff/. The level shown is the one passed, e.g. "Lv2".
    /// </summary>
    public void UpdateView(string className, int level)
    {
        if (icon != null)
        {
            icon.sprite = string.IsNullOrEmpty(className) ? null : BuffAddWeaponBuff.GetSprite(className);
            icon.gameObject.SetActive(icon.sprite != null);
        }
        if (levelText != null)
        {
            levelText.text = "Lv" + level;
        }
    }
}
