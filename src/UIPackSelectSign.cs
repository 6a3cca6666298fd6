using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The chip a player has picked up on the pack screen. UIPack shows it over the highlighted cell,
/// or under the mouse while dragging.
/// </summary>
public class UIPackSelectSign : MonoBehaviour
{
    public Image icon;
    public Text levelText;
    /// <summary>
    /// Tint of the icon when it is drawn greyed out.
    /// </summary>
    public Color grayColor = new Color(0.5f, 0.5f, 0.5f, 0.8f);

    public void Init()
    {
        Release();
    }

    /// <summary>
    /// Clears the shown chip.
    /// </summary>
    public void Release()
    {
        UpdateView(null, false);
    }

    /// <summary>
    /// Shows a chip's icon and level; null shows nothing (an empty cell was picked up). isGray
    /// draws the icon greyed out.
    /// </summary>
    public void UpdateView(BuffAddWeaponBuff buff, bool isGray)
    {
        if (icon != null)
        {
            icon.sprite = buff != null ? buff.GetSprite() : null;
            icon.gameObject.SetActive(icon.sprite != null);
            icon.color = isGray ? grayColor : Color.white;
        }
        if (levelText != null)
        {
            levelText.gameObject.SetActive(buff != null);
            levelText.text = buff != null ? "Lv" + buff.Level : "";
        }
    }
}
