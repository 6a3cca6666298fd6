/*
 * Interactive manual book. When highlighted, clients open a tip panel for the nearest player, play
 * an optional sound and punch the scale. When a player interacts, the server finds that player's
 * connection and opens the manual window only on that client.
 */
using DG.Tweening;
using Mirror;
using UnityEngine;
using NorbeVex;

public class ManualBook : InteractiveObject
{
    public SoundMod highlightSoundMod;

    protected override void UpdateHighlight()
    {
        base.UpdateHighlight();
        // Null when nobody is near; the RPC reads it only when isHighlight is true.
        GameObject playerGO = CurrentInteractor != null ? CurrentInteractor.gameObject : null;
        // Because the base Update calls UpdateHighlight when the nearest player changes, the tip
        // panel follows the new nearest player.
        RpcUpdateHightlight(interactors.Count > 0, playerGO);
    }

    /// <summary>
    /// 玩家碰触到手册气泡 提示快捷键
    /// </summary>
    [ClientRpc]
    void RpcUpdateHightlight(bool isHighlight, GameObject playerGO)
    {
        if (isHighlight)
        {
            PlayerObject player = playerGO.GetComponent<PlayerObject>();
            GameManager.GetManager<UIManager>().OpenUIPanel(GlobalConstant.KeyPanelTip, this, InfoPosition, player);
            if (highlightSoundMod != null)
            {
                highlightSoundMod.Play();                
            }
            // Punches the scale by 0.4 over 0.1 seconds with 10 vibrations and elasticity 1.
            transform.DOPunchScale(Vector3.one * 0.4f, 0.1f, 10, 1f);
        }
        else
        {
            GameManager.GetManager<UIManager>().CloseUIPanel(GlobalConstant.KeyPanelTip, this);
        }
    }

    /// <summary>
    /// 手册交互
    /// </summary>
    public override void OnInteraction(PlayerObject target)
    {
        base.OnInteraction(target);
        // Matches the player record whose creature is the interacting player and sends the
        // TargetRpc over that record's connection only.
        foreach (var item in GameManager.GetManager<LogicManager>().GetPlayers())
        {
            if (item.creature == target)
            {
                TargetOnInteraction(item.con);
            }
        }
    }

    [TargetRpc]
    void TargetOnInteraction(NetworkConnection connection)
    {
        GameManager.GetManager<UIManager>().OpenUIWindow(GlobalConstant.KeyUIManual);
    }
}
