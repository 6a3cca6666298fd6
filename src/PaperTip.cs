/*
 * Highlight changes on the server reach clients by RPC. While anyone is in range, the tip panel
 * opens for the current interactor; when no one is, the tip and bubble panels close. Interacting
 * replaces the tip with a bubble note that shows the localized text for term.
 */
using I2.Loc;
using UnityEngine;
using Mirror;
using NorbeVex;

public class PaperTip : InteractiveObject
{
    /// <summary>
    /// The inspector offers an I2 Localization term key here instead of free text.
    /// </summary>
    [TermsPopup()]
    public string term;

    protected override void UpdateHighlight()
    {
        base.UpdateHighlight();
        // The GameObject is sent instead of the component, and it is null when there is no current
        // interactor.
        var player = CurrentInteractor != null ? CurrentInteractor.gameObject : null;
        RpcUpdateHighlight(interactors.Count > 0, player);
    }

    [ClientRpc]
    private void RpcUpdateHighlight(bool isHighlight, GameObject playerGO)
    {
        if (!isHighlight)
        {
            GameManager.GetManager<UIManager>().CloseUIPanel(GlobalConstant.KeyPanelBubbleNote, this);
            GameManager.GetManager<UIManager>().CloseUIPanel(GlobalConstant.KeyPanelTip, this);
        }
        else
        {
            var player = playerGO.GetComponent<PlayerObject>();
            GameManager.GetManager<UIManager>().OpenUIPanel(GlobalConstant.KeyPanelTip, this, InfoPosition, player);
        }
    }

    public override void OnInteraction(PlayerObject target)
    {
        base.OnInteraction(target);
        RpcOnInteraction();
    }

    [ClientRpc]
    private void RpcOnInteraction()
    {
        // The tip closes first so only the bubble note stays open.
        GameManager.GetManager<UIManager>().CloseUIPanel(GlobalConstant.KeyPanelTip, this);
        GameManager.GetManager<UIManager>().OpenUIPanel(GlobalConstant.KeyPanelBubbleNote,
                                                        this,
                                                        InfoPosition,
                                                        new TextReadI2(term));
    }
}
