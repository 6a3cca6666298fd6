/*
 * Skill that ends enemy bullets inside a circle whose centre and radius are fixed at construction.
 * Afterwards it places a bullet-cleaner effect from the pool at the caster's centre.
 */
using UnityEngine;


public class SkillClearAroundBullet : Skill
{
    Vector3 position;
    float range;

    public SkillClearAroundBullet(Vector3 position, float range)
    {
        this.position = position; this.range = range;
    }

    public override void Cast(CreatureObject caster)
    {
        base.Cast(caster);

        // The mask 1 << layer index limits the overlap query to colliders on the Damage layer.
        var results = Physics2D.OverlapCircleAll(position, range, 1 << LayerMask.NameToLayer("Damage"));
        foreach (var result in results)
        {
            var dmg = result.GetComponent<DamageObject>();
            if (dmg == null)
                continue;
            // Only damage objects of another faction that are also Bullets are ended. Same-faction
            // and non-bullet damage stays.
            if (dmg.Faction == caster.Faction)
                continue;
            if (!(dmg is Bullet))
                continue;
            dmg.EndDamage();
        }


        PoolManager.SharedInstance.GetEntity(GlobalConstant.KeyFXBulletCleanerM).transform.position = caster.Center.position;
    }
}
