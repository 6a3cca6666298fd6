/*
 * Collects coins on the target and drops them when it dies. Merges add the coin counts together.
 */
using NorbeVex;
using UnityEngine;

public class BuffSaveMoney : Buff
{
    private int coin;
    
    public BuffSaveMoney(int coin)
    {
        isUnique = true;
        this.coin = coin;
    }

    public override void Merge(Buff sameBuff)
    {
        coin += (sameBuff as BuffSaveMoney).coin;
    }

    public override void BeforeKilled()
    {
        CoinDropEvent e = new CoinDropEvent(coin, target.Center.position);
        e.isDropFromPlayer = true;
        // Drops under 100 coins are flagged as alone; for example, 60 and 50 merged give 110,
        // which is not alone.
        e.isDropAlone = coin < 100;
        EventDispatcher.Instance.Raise(e);
        target.RemoveBuff(this);
    }
}
