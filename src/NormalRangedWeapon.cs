/// <summary>
/// A plain ranged weapon: every attack fires one bullet.
/// </summary>
public class NormalRangedWeapon : RangedWeapon
{
    protected override void AttackInside(AttackInfo info)
    {
        base.AttackInside(info);
        Fire(info);
    }
}
