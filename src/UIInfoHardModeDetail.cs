/*
 * Shows a hard mode's description by handing its localization term to the Localize component.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using I2.Loc;

public class UIInfoHardModeDetail : MonoBehaviour
{
    public Localize text;

    public void UpdateView(string term)
    {
        text.Term = term;
    }
}
