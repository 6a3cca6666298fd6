using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Small bar under a player who has too little energy to dodge. The player shows it while energy
/// is below one dodge, and the bar fills as the energy comes back.
/// </summary>
public class PanelCantDodgeTip : MonoBehaviour
{
    public Image bar;

    /// <summary>
    /// ratio is the energy over the cost of one dodge: 0.5 fills half the bar, and 1 or more
    /// fills it.
    /// </summary>
    public void UpdateTip(float ratio)
    {
        bar.fillAmount = Mathf.Clamp01(ratio);
    }
}
