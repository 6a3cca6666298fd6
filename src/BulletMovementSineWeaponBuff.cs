/*
 * Weapon buff that, after base handling, has the client manager add sine movement to each spawned
 * damage object.
 */
using UnityEngine;

public class BulletMovementSineWeaponBuff : WeaponBuff
{
    public override void OnDamageEntitySpawn(DamageObject dmg)
    {
        base.OnDamageEntitySpawn(dmg);
        ClientManager.Instance.RpcAddSineMove(dmg.gameObject);
    }
}
