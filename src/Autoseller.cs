/*
 * Vending machine that sells sellItem for its price. While any interactor is near, every client
 * shows a price panel. A successful purchase on the server locks the machine and plays a sell
 * animation on clients. When the tween fallback finishes it calls DropNewItem, where the server
 * spawns the item, drops it from outPosition and unlocks the machine once it lands. Server logic
 * runs in OnInteraction and DropNewItem, and the ClientRpc methods only drive visuals.
 */
using UnityEngine;
using Mirror;
using NorbeVex;
using DG.Tweening;

public class Autoseller : InteractiveObject
{
    /// <summary>
    /// Cleared on a successful purchase and set again only in the landing callback in DropNewItem,
    /// so repeat purchases are ignored meanwhile.
    /// </summary>
    private bool isEnable = true;
    public ItemObject sellItem;
    public GameObject outPosition;
    protected override Vector3 InfoPosition
    {
        get
        {
            // Lifts the price panel half a unit above the base info position.
            return base.InfoPosition + new Vector3(0, 0.5f, 0);
        }
    }

    protected override void UpdateHighlight()
    {
        base.UpdateHighlight();

        // True while at least one interactor is present, mirrored to all clients.
        RpcUpdateHighlight(interactors.Count > 0);
    }

    [ClientRpc]
    private void RpcUpdateHighlight(bool isHighlight)
    {
        UIManager uiManager = GameManager.GetManager<UIManager>();
        if (isHighlight)
        {
            uiManager.OpenUIPanel(GlobalConstant.KeyPanelPrice, this, InfoPosition, sellItem.price);
        }
        else
        {
            uiManager.CloseUIPanel(GlobalConstant.KeyPanelPrice, this);
        }
    }

    public override void OnInteraction(PlayerObject target)
    {
        if (!isEnable) return;

        // A failed payment leaves the machine enabled and only plays the no-money feedback.
        if(target.UseCoin(sellItem.price))
        {
            isEnable = false;
            RpcBuy();
        }
        else
        {
            RpcNotEnoughMoney();
        }
    }

    [ClientRpc]
    private void RpcBuy()
    {
        Animator animator = GetComponent<Animator>();
        if(animator != null)
        {
            animator.SetTrigger("Sell");
        }
        else
        {
            // Without an Animator, a squash to 0.9 height over 0.1s followed by a 0.6s recovery is
            // used, and its completion calls DropNewItem on each client.
            Sequence sequence = DOTween.Sequence();
            sequence.Append(transform.DOScale(new Vector3(1, 0.9f, 1), 0.1f));
            sequence.Append(transform.DOScale(Vector3.one, 0.6f).SetEase(Ease.InOutSine).OnComplete(DropNewItem));
        }
    }

    [ClientRpc]
    private void RpcNotEnoughMoney()
    {
        Animator animator = GetComponent<Animator>();
        if (animator != null)
        {
            animator.SetTrigger("NoMoney");
        }
        else
        {
            Sequence sequence = DOTween.Sequence();
            sequence.Append(transform.DOScale(new Vector3(1, 0.9f, 1), 0.1f));
            sequence.Append(transform.DOScale(Vector3.one, 0.6f).SetEase(Ease.InOutSine));
        }
    }

    protected void DropNewItem()
    {
        // Only the server spawns loot; clients reaching here from the tween callback stop.
        if (!NetworkServer.active) return;

        LootManager lootManager = GameManager.GetManager<LootManager>();

        GameObject newLoot = lootManager.GenerateItem(sellItem.id);
        newLoot.transform.position = outPosition.transform.position;

        // The item falls 1.5 units below the outlet.
        Vector3 targetPos = newLoot.transform.position + new Vector3(0, -1.5f, 0);
        GlobalFunction.DropSomeThing(newLoot, targetPos, null, ()=> {
            newLoot.GetComponent<LootObject>().enabled = true;
            isEnable = true;
        });
        
        RpcDropNewItem(newLoot, outPosition.transform.position, targetPos);
    }

    [ClientRpc]
    private void RpcDropNewItem(GameObject go, Vector3 startPos, Vector3 endPos)
    {
        // The host already animated the drop in DropNewItem, so only pure clients replay it here.
        if (NetworkServer.active) return;

        go.transform.position = startPos;
        GlobalFunction.DropSomeThing(go, endPos);
    }
}
