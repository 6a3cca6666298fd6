using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

/// <summary>
/// Tooltip of a chip on the pack screen: icon, name, level and the effect text of its level.
/// UIPack places it with UpdateView and may then shift it sideways to keep two tooltips apart and
/// inside the screen, starting again from OriginPos each time.
/// </summary>
public class UIPackBuffInfo : MonoBehaviour
{
    public Image icon;
    /// <summary>
    /// Its term is the chip key (WeaponBuffDefine.Key).
    /// </summary>
    public Localize nameText;
    public Text levelText;
    public Text infoText;

    private Vector3 originPos;
    private bool hasOrigin;

    /// <summary>
    /// World position given by the last UpdateView; before any, the current position.
    /// </summary>
    public Vector3 OriginPos
    {
        get { return hasOrigin ? originPos : transform.position; }
    }

    public void UpdateView(BuffAddWeaponBuff buff, Vector3 pos)
    {
        originPos = pos;
        hasOrigin = true;
        transform.position = pos;

        if (buff == null) return;

        if (icon != null)
        {
            icon.sprite = buff.GetSprite();
        }
        if (nameText != null)
        {
            nameText.Term = buff.BuffKey;
        }
        if (levelText != null)
        {
            levelText.text = "Lv" + buff.Level;
        }
        if (infoText != null)
        {
            infoText.text = buff.GetInfo();
        }
    }
}
