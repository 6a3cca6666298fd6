using UnityEngine;

/// <summary>
/// 近战武器
/// Base of swords, hammers and other close weapons. Each swing spawns the damage entity (a
/// MeleeDamage hitbox) halfway along the weapon's range from the holder's aim pivot, turned to the
/// aim. With a range of 2 the hitbox centre sits 1 unit out, so a hitbox about range long reaches
/// range. A swing is ready once the attack interval has passed; there is no ammo.
/// </summary>
public class MeleeWeapon : Weapon
{
    /// <summary>
    /// The swing's centre: the aim pivot moved half the range along the aim.
    /// </summary>
    public virtual Vector3 GetAttackPosition(AttackInfo info)
    {
        return info.aimPivot + (Vector3)(info.direction.normalized * range / 2f);
    }

    public override bool CanAttack()
    {
        return attackTimer >= AttackInterval;
    }

    /// <summary>
    /// Restarts the attack timer and spawns the swing's hitbox.
    /// </summary>
    protected override void AttackInside(AttackInfo info)
    {
        base.AttackInside(info);
        SpawnDamageEntity(info);
    }

    /// <summary>
    /// Places the hitbox at the attack position facing the aim before it is initialised.
    /// </summary>
    protected override void InitDamage(GameObject obj, AttackInfo info)
    {
        obj.transform.position = GetAttackPosition(info);
        obj.transform.rotation = Quaternion.FromToRotation(Vector3.right, info.direction);
        base.InitDamage(obj, info);
    }
}
