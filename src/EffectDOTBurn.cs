/*
 * After every damage event, adds a BuffDOTBurn with the stored tick count to the target, tagged
 * with this effect's ID.
 */
using Mirror;
using UnityEngine;
using SimpleJSON;

public class EffectDOTBurn : Effect
{
    public int tick;

    public EffectDOTBurn(int ID, int tick)
    {
        this.ID = ID;
        this.tick = tick;
    }

    public override void OnDamageAfter(DamageObject dmgSource, CreatureObject dmgTarget, DamageInfo damageInfo)
    {
        base.OnDamageAfter(dmgSource, dmgTarget, damageInfo);


        var buff = new BuffDOTBurn(tick);
        // The buff carries this effect's ID rather than a fresh one.
        buff.ID = ID;
        dmgTarget.AddBuff(buff);
    }
}
