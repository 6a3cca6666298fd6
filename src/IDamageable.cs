/// <summary>
/// Contract for receiving a single hit, described by one DamageInfo, through OnDamage.
/// </summary>
public interface IDamageable
{
    void OnDamage(DamageInfo damageInfo);
}
