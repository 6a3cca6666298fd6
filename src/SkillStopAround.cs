/*
 * Skill that freezes everything hostile near a point for three seconds. Enemy bullets in the
 * circle are stopped and later eased back to speed by a coroutine run on each bullet. Enemy
 * creatures each get a BuffStop for the same duration, and a scaled effect is spawned at the
 * point.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class SkillStopAround : Skill
{
    Vector3 position;
    float range;

    public SkillStopAround(Vector3 position, float range)
    {
        this.position = position; this.range = range;
    }

    public override void Cast(CreatureObject caster)
    {
        base.Cast(caster);
        var duration = 3f;
        var results = Physics2D.OverlapCircleAll(position, range, 1 << LayerMask.NameToLayer("Damage"));
        foreach (var result in results)
        {
            var bullet = result.GetComponent<Bullet>();
            if (bullet == null)
                continue;
            if (bullet.Faction == caster.Faction)
                continue;
            // The coroutine runs on the bullet itself, so Unity stops it if that bullet's object
            // is destroyed or deactivated.
            bullet.StartCoroutine(BulletChangeSpeedCoroutine(bullet, duration));
        }

        var creatures = GlobalFunction.GetAreaEnemy(position, range);
        foreach (var creature in creatures)
        {
            var buffStop = new BuffStop(duration);
            creature.AddBuff(buffStop);
        }

        // Effect scale is range / 8; for example a range of 4 spawns the effect at half size.
        ClientManager.Instance.RpcSpawnWithPosAndScale(GlobalConstant.KeyFXStopAround, position, Vector3.one * range / 8);
    }



    IEnumerator BulletChangeSpeedCoroutine(Bullet bullet, float duration)
    {
        // Speed is captured before it is zeroed so it can be restored afterwards.
        var originalSpeed = bullet.speed;

        bullet.Networkspeed=0;
        yield return new WaitForSeconds(duration);
        // Speed is restored only if it is still zero, which keeps any speed set during the wait.
        // Restoring eases from 0 to the original over one second with an InQuad curve.
        if (bullet.speed == 0)
            DOTween.To(() => bullet.speed, x => bullet.Networkspeed = x, originalSpeed, 1.0f).SetEase(Ease.InQuad);
    }
}
