/*
 * Book that players interact with to open the achievement window. The server works out the
 * highlight state from its interactor list and broadcasts it, so every client shows or hides a key
 * tip panel, plays a sound and punches the scale. On interaction, the server finds the player
 * entry whose creature interacted and sends an RPC only to that player's connection.
 */
using UnityEngine;
using NorbeVex;
using DG.Tweening;
using Mirror;

public class AchievementBook : InteractiveObject
{
    public SoundMod highlightSoundMod;
    protected override void UpdateHighlight()
    {
        base.UpdateHighlight();
        GameObject playerGO = CurrentInteractor != null ? CurrentInteractor.gameObject : null;
        RpcUpdateHightlight(interactors.Count > 0, playerGO);
    }

    [ClientRpc]
    void RpcUpdateHightlight(bool isHighlight, GameObject playerGO)
    {
        if (isHighlight)
        {
            GameManager.GetManager<UIManager>().OpenUIPanel(GlobalConstant.KeyPanelTip, this, InfoPosition, playerGO.GetComponent<PlayerObject>());
            if (highlightSoundMod != null)
            {
                highlightSoundMod.Play();
            }
            transform.DOPunchScale(Vector3.one * 0.4f, 0.1f, 10, 1);
        }
        else
        {
            GameManager.GetManager<UIManager>().CloseUIPanel(GlobalConstant.KeyPanelTip, this);
        }
    }

    public override void OnInteraction(PlayerObject target)
    {
        base.OnInteraction(target);
        foreach (var p in GameManager.GetManager<LogicManager>().GetPlayers())
        {
            if (p.creature == target)
            {
                // Only the matched player's client opens the window.
                TargetOnInteraction(p.con);
            }
        }
    }

    [TargetRpc]
    void TargetOnInteraction(Mirror.NetworkConnection connection)
    {
        GameManager.GetManager<UIManager>().OpenUIWindow(GlobalConstant.KeyUIAchievement);
    }
}
