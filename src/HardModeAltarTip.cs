/*
 * Shows a tip object until a player has reached it once. On enable it hides itself if the stored
 * HARDMODE_TIP flag is already set. On the server, the first non-trigger collider with a
 * PlayerController in its children sets that flag. The object stays visible at that moment; the
 * flag only takes effect on a later enable.
 */
using UnityEngine;
using Mirror;
using Spine.Unity;
using NorbeVex;
using NorbeVex.CreatureAction;

public class HardModeAltarTip : MonoBehaviour
{
    private string hardModeTipKey = "HARDMODE_TIP";

    private void OnEnable()
    {
        if (NorbeVexPlayerPrefs.GetBool(hardModeTipKey))
        {
            gameObject.SetActive(false);
        }
    }

    [I2.Loc.TermsPopup("")]

    public string dialogue;
    /// <summary>
    /// OnTriggerStay2D fires every physics step, so hadTrigger limits the flag write to once per
    /// instance.
    /// </summary>
    private bool hadTrigger;

    private void OnTriggerStay2D(Collider2D other)
    {
        if (!NetworkServer.active)
        {
            return;
        }

        if (other.isTrigger)
        {
            return;
        }

        if (other.GetComponentInChildren<PlayerController>() != null && !hadTrigger)
        {
            hadTrigger = true;

            NorbeVexPlayerPrefs.SetBool(hardModeTipKey, true);
        }
    }
}
