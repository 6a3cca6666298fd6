/*
 * A melee weapon that swaps to a second damage object at charge level 1 or higher. At those levels
 * it also attaches a stun-on-hit effect to each damage object it creates.
 */
using UnityEngine;

/// <summary>
/// 风之锤
/// </summary>
public class AirHammer : MeleeWeapon {
	public GameObject damageEntity1;
	public GameObject damageEntity2;
	
	int accumulatedLevel = 0;
    
	protected override void AttackInside(AttackInfo info) {
		// The level is kept in a field so InitDamage can read the current attack's charge.
		accumulatedLevel = info.accumulatedLevel;
		if (info.accumulatedLevel >= 1) {
			damageEntity = damageEntity2;
		} else {
			damageEntity = damageEntity1;
		}
		base.AttackInside(info);
	}
	
    protected override void InitDamage(GameObject obj, AttackInfo info) {
        base.InitDamage(obj, info);
        if (accumulatedLevel >= 1) {
			obj.GetComponent<DamageObject>().AddEffect(new EffectStunWhen(1, 1.5f, 0, Effect.Timing.OnHit));
        }
    }
}
