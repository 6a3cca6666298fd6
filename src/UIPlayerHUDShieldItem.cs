/*
 * Shows one shield icon, visible when active or partly healed, with the check mark marking active
 * and the fill showing heal progress; both setters share one redraw.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPlayerHUDShieldItem : MonoBehaviour
{
    public GameObject okGO;
    public Image fill;

    private bool isActive;
    private float healValue;

    public void UpdateValue(bool isActive)
    {
        this.isActive = isActive;
        UpdateView();
    }
    public void UpdateHealSignValue(float healValue)
    {
        this.healValue = healValue;
        UpdateView();
    }

    private void UpdateView()
    {
        gameObject.SetActive(isActive || healValue > 0);
        okGO.SetActive(isActive);
        fill.fillAmount = healValue;
    }
}
