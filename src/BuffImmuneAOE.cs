/*
 * Unique buff that zeroes damage of the AOE category and leaves every other category to the base
 * handling.
 */
using Mirror;
using SimpleJSON;

public class BuffImmuneAOE : ResidentBuff
{
    public BuffImmuneAOE() : base() { isUnique = true; }
    public override float OnDamage(DamageInfo dmgInfo)
    {
        if (dmgInfo.category == DamageCategory.AOE)
        {
            return 0;
        }
        return base.OnDamage(dmgInfo);
    }
}
