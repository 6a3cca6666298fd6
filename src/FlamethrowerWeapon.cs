/*
 * Plays a flame particle system on every attack and stops it once attackTimer exceeds 0.1 s or the
 * weapon is reset.
 */
using UnityEngine;

public class FlamethrowerWeapon : RangedWeapon
{
    [Header("特殊属性")]
    public ParticleSystem flamethrower;

    public override void Reset()
    {
        base.Reset();
        flamethrower.Stop();
    }

    protected override void AttackInside(AttackInfo info)
    {
        base.AttackInside(info);
        Fire(info);
        flamethrower.Play();
    }

    public override void Update()
    {
        base.Update();

        if (attackTimer > .1f)
        {
            flamethrower.Stop();
        }
    }
}
