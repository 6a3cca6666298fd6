/// <summary>
/// Marks every ranged damage object it touches as mutually exclusive and leaves the response to the
/// inherited DamageMutex.
/// </summary>
public class MutexDamage : DamageObject
{
    protected override bool IsDamageMutex(DamageObject dmg)
    {
        // 只有远程武器可以穿过怪物的攻击
        if (dmg.category == DamageCategory.Range)
        {
            return true;
        }

        return false;
    }
}
