/*
 * Charges the opening player health: 1 in heart mode and 4 otherwise, fixed in Awake. The
 * highlight shows a health-price panel instead of the tip panel, and opening proceeds only when
 * UseHp succeeds.
 */
using UnityEngine;
using NorbeVex;
using Mirror;

public class TreasureChestHurt : TreasureChest
{
    int hpCost = 4;
    protected override void Awake()
    {
        base.Awake();

        hpCost = GameManager.GetManager<LogicManager>().IsHeartMode() ? 1 : 4;
    }

    protected override void UpdateHighlight()
    {
        // Skips the base chest's tip-panel RPC and updates only the outline and price panel.
        UpdateOutline();
        RpcUpdateHighlight(interactors.Count > 0, hpCost);
    }

    [ClientRpc]
    private void RpcUpdateHighlight(bool isHighlight, int hpCost)
    {
        if (isHighlight)
        {
            GameManager.GetManager<UIManager>().OpenUIPanel(GlobalConstant.KeyPanelPriceHp, this, InfoPosition, hpCost);
        }
        else
        {
            GameManager.GetManager<UIManager>().CloseUIPanel(GlobalConstant.KeyPanelPriceHp, this);
        }
    }

    public override void OnInteraction(PlayerObject target)
    {
        if (target.UseHp(hpCost))
        {
            base.OnInteraction(target);
        }
    }
}
