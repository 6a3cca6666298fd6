/*
 * Fires one projectile per attack and starts its chain lightning jump with an empty creature list.
 */
using System.Collections.Generic;
using UnityEngine;

public class JumpChainLightningGun : RangedWeapon
{
    protected override void AttackInside(AttackInfo info)
    {
        base.AttackInside(info);
        Fire(info);
    }

    protected override void InitDamage(GameObject obj, AttackInfo info)
    {
        base.InitDamage(obj, info);
        // A new list is made for each shot, so no shot shares jump state with another.
        obj.GetComponent<JumpChainLightningDamage>().StartJump(new List<CreatureObject>());
    }
}
