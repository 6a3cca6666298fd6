/*
 * Weapon buff that adds a random-movement component to each spawned damage object.
 */
using UnityEngine;

public class BulletMovementRandomWeaponBuff : WeaponBuff {
    public override void OnDamageEntitySpawn(DamageObject dmg)
    {
        dmg.gameObject.AddComponent<BulletMovementRandom>();
    }

}
