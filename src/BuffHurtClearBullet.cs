/*
 * Each time the target is hurt, casts SkillClearAroundBullet from the target's position with 8 as
 * its second argument.
 */
using Mirror;
using UnityEngine;
using SimpleJSON;
using System.Linq;

public class BuffHurtClearBullet : ResidentBuff
{
    public override void OnHurt(DamageInfo dmgInfo)
    {
        base.OnHurt(dmgInfo);
        SkillClearAroundBullet skillClearAroundBullet = new SkillClearAroundBullet(target.transform.position, 8);
        skillClearAroundBullet.Cast(target);
    }
}
