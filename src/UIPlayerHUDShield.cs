/*
 * Builds three shield icons and redraws them whenever the shield count or the heal progress
 * changes; each setter stores its value and then runs the same redraw.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPlayerHUDShield : MonoBehaviour
{
    public GameObject itemPrefab;
    private UIPlayerHUDShieldItem[] items;
    public void Init()
    {
        int count = 3;
        items = new UIPlayerHUDShieldItem[count];
        for (int i = 0; i  < count; i ++)
         {
            items[i] = Instantiate(itemPrefab, transform).GetComponent<UIPlayerHUDShieldItem>();
        }
    }

    private int shield;
    public void UpdateShield(int shield)
    {
        this.shield = shield;
        UpdateView();
    }

    private float healValue;
    public void UpdateHealSign(float healValue)
    {
        this.healValue = healValue;
        UpdateView();
    }

    private void UpdateView()
    {
        items[0].UpdateHealSignValue(healValue);
        // A nonzero healValue turns icon 0 into the heal-progress slot, which the loop skips, so
        // the shield count shifts up one icon: shield 1 activates icon 1 only.
        if (healValue != 0)
        {
            items[0].UpdateValue(false);
        }
        for (int i = 0; i < items.Length; i++)
        {
            if (healValue == 0 || i != 0)
            {
                items[i].UpdateValue(i < (shield + (healValue == 0 ? 0 : 1)));
            }
        }
    }
}
