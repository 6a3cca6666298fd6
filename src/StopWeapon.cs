/*
 * Melee weapon whose charged attack (accumulatedLevel 1 or more) casts a SkillStopAround at the
 * attack position, passing 6f, and swaps in damageEntity2; weaker attacks use damageEntity1.
 */
using System.Linq;
using UnityEngine;

public class StopWeapon : MeleeWeapon
{
    public GameObject damageEntity1;
    public GameObject damageEntity2;

    private float accumulatedLevel;

    protected override void AttackInside(AttackInfo info)
    {
        accumulatedLevel = info.accumulatedLevel;
        if (info.accumulatedLevel >= 1)
        {
            SkillStopAround skill = new SkillStopAround(GetAttackPosition(info), 6f);
            skill.Cast((CreatureObject)owner);
            damageEntity = damageEntity2;
        }
        else {
            damageEntity = damageEntity1;
        }
        base.AttackInside(info);
    }
}
