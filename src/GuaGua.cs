/*
 * Melee weapon that replays its BiboxAnimation after each base attack.
 */
using UnityEngine;

public class GuaGua : MeleeWeapon
{
    public BiboxAnimation biboxAnimation;

    protected override void AttackInside(AttackInfo info)
    {
        base.AttackInside(info);
        biboxAnimation.Replay();
    }
}
