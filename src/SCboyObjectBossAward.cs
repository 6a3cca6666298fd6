/*
 * A boss-reward variant of the flying character. When it is enabled on the server, it waits one
 * second, shows a boss-dead bubble, and one second later creates a monument item. An RPC then
 * throws the item from this object to a point beside it. Until that finishes, isDone stays false
 * and hits are ignored.
 */
using DG.Tweening;
using I2.Loc;
using System.Collections;
using UnityEngine;
using Mirror;
using NorbeVex;

public class SCboyObjectBossAward : SCboyObject
{
    public PanelBubbleMessage panelBubbleMessage;

    private void Start()
    {
        panelBubbleMessage.gameObject.SetActive(false);
    }

    private void OnEnable()
    {
        // Only the server runs the reward sequence; clients get the item through RpcAward.
        if(!NetworkServer.active)
        {
            return;
        }

        StartCoroutine(AwardCoroutine());
    }

    private IEnumerator AwardCoroutine()
    {
        yield return new WaitForSeconds(1);
        panelBubbleMessage.ShowPanel(new TextReadI2("chat_scboy_bossDead"), null, panelBubbleMessage.transform.position, true);

        yield return new WaitForSeconds(1);
        LootManager lootManager = GameManager.GetManager<LootManager>();
        var item = lootManager.GenerateMonumentItem(null, true);
        // The angle runs from 210 up to 329 degrees, so the landing point is 1.5 units below the
        // object; at 270 it lands straight down.
        var pos = transform.position + Quaternion.Euler(0, 0, Random.Range(210, 330)) * Vector3.right * 1.5f;

        RpcAward(item, pos);

        isDone = true;
    }

    [ClientRpc]
    private void RpcAward(GameObject item, Vector3 targetPos)
    {
        LootManager lootManager = GameManager.GetManager<LootManager>();
        item.transform.position = transform.position;
        InteractiveObject interaction = item.GetComponent<InteractiveObject>();
        if(interaction != null)
        {
            // The item cannot be picked up while it is in the air; the same key is cleared when
            // the jump ends.
            interaction.SetNotInteractive("SCBoyDropLoot", true);
        }
        // A one-second jump of height 1. Only after it lands is the item added to the loot list.
        item.transform.DOJump(targetPos, 1, 1, 1.0f).OnComplete(()=> {
            if (interaction != null)
            {
                interaction.SetNotInteractive("SCBoyDropLoot", false);
            }
            lootManager.AddLootObject(item);
        });
        // This object is taken off the loot list right away, before the item's jump ends.
        lootManager.RemoveLootObject(gameObject, false);
    }

    private bool isDone;
    public override void OnDamage(DamageInfo damageInfo)
    {
        // Until the reward has been handed out, hits do nothing, so the object can't be kicked
        // away before the drop happens.
        if (!isDone)
        {
            return;
        }

        base.OnDamage(damageInfo);
    }

}
