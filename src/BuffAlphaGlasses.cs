/*
 * Casts only on an AlphaPlayerObject and shows its glasses. On death it revives the target once,
 * and its removal drops the glasses.
 */
using Mirror;
using UnityEngine;

public class BuffAlphaGlasses : ResidentBuff {
    private AlphaPlayerObject alpha;
    public override bool OnCast(CreatureObject target)
    {
        if (!(target is AlphaPlayerObject) || !base.OnCast(target))
        {
            return false;
        }

        alpha = (AlphaPlayerObject) target;
        alpha.RpcShowGlasses();
        return true;
    }

    /// <summary>
    /// The target is set alive again, healed by 20 and given the heal FX, and then the buff removes
    /// itself, so it can save the target only one time.
    /// </summary>
    public override void BeforeKilled()
    {
        base.BeforeKilled();
        target.NetworkisAlive = true;
        target.HealHp(20);
        target.RpcAttachFollowFX(GlobalConstant.KeyFXHeal);
        target.RemoveBuff(this);
    }

    public override void OnRemoveInside() {
        base.OnRemoveInside();
        alpha.RpcDropGlasses();
    }
}
