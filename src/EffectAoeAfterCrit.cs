/*
 * On a critical hit, places a pooled AOE explosion at the hit position with the owner's ID,
 * faction and the stored damage, then asks clients to spawn the matching effect.
 */
using Mirror;
using UnityEngine;
using SimpleJSON;

public class EffectAoeAfterCrit : Effect
{
    private float damage;
    private CreatureObject owner;

    public EffectAoeAfterCrit(CreatureObject owner, float damage)
    {
        this.owner = owner;
        this.damage = damage;
    }

    public override void OnDamageAfter(DamageObject dmgSource, CreatureObject dmgTarget, DamageInfo damageInfo)
    {
        base.OnDamageAfter(dmgSource, dmgTarget, damageInfo);
        // Non-critical hits produce nothing.
        if (!damageInfo.isCrit)//暴击
        {
            return;
        }
        var emitObj = PoolManager.SharedInstance.GetEntity(GlobalConstant.KeyAOEExplosion);//创建爆炸
        var damageAoe = emitObj.GetComponent<AOEExplosion>();
        damageAoe.Init(owner.ID, owner.Faction, damage, 2, 0, 2);
        damageAoe.Setup(1.5f);
        // The explosion is moved to the recorded hit position, not to the target's current
        // position.
        emitObj.transform.position = damageInfo.position;
        // The server places the explosion; this RPC only spawns the visual effect on clients.
        ClientManager.Instance.RpcSpawnWithTransform(GlobalConstant.KeyFXAoeAfterCrit, damageInfo.position, Quaternion.identity);
    }
}
