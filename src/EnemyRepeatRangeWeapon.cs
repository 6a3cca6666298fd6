/*
 * Enemy weapon that turns one attack into a burst of bulletPerAttack shots, bulletInterval seconds
 * apart, using a single bullet per burst. CanAttack stays false until the burst coroutine
 * finishes. Every shot in a burst aims along the owner's facing at the start of the burst, turned
 * by one degree.
 */
using System.Collections;
using UnityEngine;

public class EnemyRepeatRangeWeapon : RangedWeapon
{
    [Header("特殊属性")]
    public int bulletPerAttack = 3;

    public float bulletInterval = .1f;

    private Vector3 attackDir;

    private bool isFireFinished = true;

    public override bool CanAttack()
    {
        return isFireFinished&&base.CanAttack();
    }

    protected override void AttackInside(AttackInfo info)
    {
        base.AttackInside(info);
        Fire(info);
    }

    protected override void Fire(AttackInfo info)
    {
        RpcFireParticle(info);
        bulletRemains--;
        StartCoroutine(FireDelay(info));
    }

    private IEnumerator FireDelay(AttackInfo info)
    {
        isFireFinished = false;
        attackDir = owner.faceDirection;
        SpawnDamageEntity(info);
        // Starts at 1 because the first shot is spawned at once; with 3 shots and a 0.1 interval,
        // they fire at 0, 0.1 and 0.2 s.
        for (int i = 1; i < bulletPerAttack; i++)
        {
            yield return new WaitForSeconds(bulletInterval);
            // If the owner is gone, the burst stops early, but isFireFinished is still set back to
            // true below.
            if (owner == null)
                break;
            SpawnDamageEntity(info);
        }
        isFireFinished = true;
    }

    protected override void InitDamage(GameObject obj, AttackInfo info)
    {
        base.InitDamage(obj, info);
        // Turns the direction by +1 degree about z when facing right and by -1 degree when facing
        // left.
        SetDamageDirection(obj, Quaternion.Euler(0, 0, attackDir.x > 0 ? 1 : -1) * attackDir);
    }
}
