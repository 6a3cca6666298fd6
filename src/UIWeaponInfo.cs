using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Detail card of one weapon: name, stars, damage, crit rate and the icons of its chips. The HUD
/// shows it for the weapon in hand, and the weapon info panel for a weapon on offer.
/// </summary>
public class UIWeaponInfo : MonoBehaviour
{
    public Localize nameText;
    public Image icon;
    /// <summary>One object per star; the first StarRate of them are shown.</summary>
    public GameObject[] stars;
    public Text damageText;
    public Text critText;
    /// <summary>Chip slots; those past the weapon's chip count are hidden.</summary>
    public Image[] buffIcons;

    public void UpdateWeaponInfo(Weapon weapon)
    {
        if (weapon == null)
        {
            return;
        }

        nameText.Term = weapon.keyName;

        SpriteRenderer renderer = weapon.GetComponent<SpriteRenderer>();
        if (icon != null && renderer != null)
        {
            icon.sprite = renderer.sprite;
            icon.SetNativeSize();
        }

        int starRate = weapon.StarRate;
        for (int i = 0; i < stars.Length; i++)
        {
            stars[i].SetActive(i < starRate);
        }

        // The base damage without the random spread, e.g. damage 10 with multiple 1.5 shows 15.
        damageText.text = Mathf.RoundToInt(weapon.damage * weapon.damageMultiple).ToString();
        // critRate is a fraction: 0.15 shows "15%".
        critText.text = Mathf.RoundToInt(weapon.critRate * 100) + "%";

        WeaponBuff[] buffs = weapon.GetIncreaseWeaponBuffs();
        for (int i = 0; i < buffIcons.Length; i++)
        {
            bool hasBuff = i < buffs.Length;
            buffIcons[i].gameObject.SetActive(hasBuff);
            if (hasBuff)
            {
                buffIcons[i].sprite = buffs[i].GetSprite();
            }
        }
    }
}
