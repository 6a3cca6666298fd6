/*
 * Adds a burn effect with tick to each spawned damage object, owned by the weapon's ownerID, or by
 * 0 when no weapon is set.
 */
using UnityEngine;

public class WeaponBuffDOTBurn : WeaponBuff
{
    public int tick;
    public WeaponBuffDOTBurn(int tick)
    {
        this.tick = tick;
    }
    public override void OnDamageEntitySpawn(DamageObject dmg)
    {
        base.OnDamageEntitySpawn(dmg);
        var eff = new EffectDOTBurn(target != null ? target.ownerID : 0, tick);
        dmg.AddEffect(eff);
    }
}
