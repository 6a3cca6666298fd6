/*
 * Raises a melee attack's rebound bullet level to this effect's level when it is cast; other
 * damage objects are ignored.
 */
using Mirror;
using UnityEngine;
using SimpleJSON;

public class EffectReboundBullet : Effect
{
    private int level;

    public EffectReboundBullet(int level)
    {
        this.level = level;
    }

    public override void OnCast(DamageObject dmg)
    {
        if (dmg is MeleeDamage)
        {
            // The level only goes up: an attack already at 3 stays at 3 when this effect has level
            // 2.
            if ((dmg as MeleeDamage).ReboundBulletLevel < level)
            {
                (dmg as MeleeDamage).ReboundBulletLevel = level;
            }
        }
    }
}
