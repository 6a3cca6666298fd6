/*
 * Breakable that, when generated on the server, rolls one outcome weighted by coinRate, healRate
 * and noDropRate. The outcome is a coin drop event, a heal item at its position, or nothing. It
 * also serves as an aim target at its own position with priority -1.
 */
using UnityEngine;
using Mirror;
using NorbeVex;

public class BreakDropLoot : RemainGenerator, IAimable
{
    public int coinAmount = 1;
    public float coinRate = 50;
    public float healRate = 50;
    public float noDropRate = 100;
    public ItemObject healItem;

    public bool CanAim
    {
        get
        {
            return true;
        }
    }

    public Vector3 AimPos
    {
        get
        {
            return this.transform.position;
        }
    }

    public float AimPriority
    {
        get
        {
            return -1f;
        }
    }

    public override void Generate(Quaternion rotation)
    {
        if (!NetworkServer.active)
            return;

        LootManager lootManager = GameManager.GetManager<LootManager>();

        // Index 2, the no-drop weight, has no case and so drops nothing.
        int index = GlobalFunction.Choose(coinRate, healRate, noDropRate);
        switch (index)
        {
            case 0:
                int value = 0;
                // The integer overload excludes the max, so this yields 1 to coinAmount-1, or 1
                // when coinAmount is 1.
                int rndamount = Random.Range(1, coinAmount);
                for (int i = 0; i < rndamount; i++)
                {
                    // Each coin is worth 5 with 15% chance, else 1; e.g. three coins total 3, 7,
                    // 11 or 15.
                    if (Random.Range(0f, 1f) < 0.15f)
                    {
                        value += 5;
                    }
                    else
                    {
                        value += 1;
                    }
                }

                EventDispatcher.Instance.Raise(new CoinDropEvent(value, transform.position));
                break;
            case 1:
                int itemID = healItem.id;
                GameObject item = lootManager.GenerateItem(itemID);
                // The spawned heal item is enabled as loot, then positioned on clients through
                // ClientManager.
                item.GetComponent<LootObject>().enabled = true;
                ClientManager.Instance.RpcSetPosition(item, this.transform.position);
                break;
        }
    }
}
