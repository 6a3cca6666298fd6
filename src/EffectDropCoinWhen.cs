/*
 * Raises a coin drop event worth a random value on hit or on kill, placed at the owner's position
 * rather than the target's.
 */
using Mirror;
using UnityEngine;
using SimpleJSON;
using NorbeVex;

public class EffectDropCoinWhen : Effect
{
    private CreatureObject owner;//金币运动目标
    private int minCoin;
    private int maxCoin;
    private Timing timing;

    public EffectDropCoinWhen(CreatureObject owner, int minCoin, int maxCoin, Timing timing)
    {
        this.owner = owner;
        this.minCoin = minCoin;
        this.maxCoin = maxCoin;
        this.timing = timing;
    }

    public override void OnDamageAfter(DamageObject dmgSource, CreatureObject dmgTarget, DamageInfo damageInfo)
    {
        // Minions never drop coins, and for them the base hook is skipped too.
        if (dmgTarget.isMinoin)
        {
            return;
        }
        base.OnDamageAfter(dmgSource, dmgTarget, damageInfo);
        // Unity's integer Random.Range excludes the upper bound, so minCoin 1 and maxCoin 4 give 1
        // to 3 coins.
        var value = UnityEngine.Random.Range(minCoin, maxCoin);
        // OnCrit is not handled, so that timing drops nothing.
        switch (timing)
        {
            case Timing.OnHit:
                EventDispatcher.Instance.Raise(new CoinDropEvent(value, owner.transform.position));
                break;
            case Timing.OnKill:
                // A kill is detected by the target no longer being alive after this damage.
                if (!dmgTarget.isAlive)
                {
                    EventDispatcher.Instance.Raise(new CoinDropEvent(value, owner.transform.position));
                }
                break;
        }
    }
}
