/*
 * Scales a damage object's force and damage down by the target's distance from a fixed source
 * position.
 */
using Mirror;
using UnityEngine;
using SimpleJSON;
using System.Linq;

public class EffectDistanceAddDamageForce : Effect
{
    public Vector3 sourcePos;

    public EffectDistanceAddDamageForce(Vector3 sourcePos)
    {
        this.sourcePos = sourcePos;
    }

    public override void OnDamageBefore(DamageObject dmgSource, CreatureObject dmgTarget)
    {
        base.OnDamageBefore(dmgSource, dmgTarget);
        // Distance is clamped to at least 1, so the factor max(0, 1/d - 0.1) is at most 0.9; at d
        // = 2 it is 0.4, and at 10 or more it is 0.
        float distance = Mathf.Max(1, Vector3.Distance(sourcePos, dmgTarget.transform.position));

        //伤害力度
        dmgSource.forceVector *= Mathf.Max(0, 1 / distance - 0.1f);
        //伤害
        dmgSource.damage *= Mathf.Max(0, 1 / distance - 0.1f);
    }
}
