/*
 * Fires through a ThronEmitter. Each attack copies the owner's ID and faction and the weapon's
 * damage, range, crit and buff values onto the emitter, places it at the owner's center, emits
 * along the attack direction, and spends one ammo.
 */
using UnityEngine;
using Mirror;

public class TreemomEye : RangedWeapon
{
    public ThronEmitter emitter;

    protected override void AttackInside(AttackInfo info)
    {
        base.AttackInside(info);
        RpcFireParticle(info);
        emitter.Init(owner.ID, owner.Faction);
        emitter.damage = Damage;
        emitter.range = range;
        emitter.critRate = critRate;
        emitter.critMultiple = critDamageMultiple;
        emitter.buffList = buffList;
        emitter.transform.position = owner.Center.position;
        emitter.Emit(info.direction);
        RpcEmitParticle(emitter.transform.position);
        bulletRemains -= 1;
    }

    [ClientRpc]
    private void RpcEmitParticle(Vector3 pos) {
        emitter.EmitParticle(pos);
    }
}
