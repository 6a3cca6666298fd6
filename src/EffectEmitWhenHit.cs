/*
 * After damage, fires the DamageEmitter found under the damage object, using the source's ID and
 * faction and its right-facing direction.
 */
using Mirror;
using UnityEngine;
using SimpleJSON;

public class EffectEmitWhenHit : Effect
{
    public override void OnDamageAfter(DamageObject dmgSource, CreatureObject dmgTarget, DamageInfo damageInfo)
    {
        base.OnDamageAfter(dmgSource, dmgTarget, damageInfo);
        // Takes the first emitter in the damage object's children; the effect needs one to be
        // present.
        var emitter = dmgSource.GetComponentInChildren<DamageEmitter>();
        emitter.Init(dmgSource.ID, dmgSource.Faction);
        emitter.Emit(dmgSource.transform.right);
    }
}
