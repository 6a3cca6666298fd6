/*
 * Talent that, on cast, upgrades the ratio of each TalentGetShieldWhenKillWithMelee already among
 * the target's buffs by a fixed value. On removal it upgrades them by the negated value.
 */
using UnityEngine;

public class TalentGetShieldWhenKillWithMeleeAddRatio : TalentBuff
{
    float addValue = 0;

    public TalentGetShieldWhenKillWithMeleeAddRatio(float addValue)
    {
        this.addValue = addValue;
    }

    public override bool OnCast(CreatureObject target)
    {
        if (!base.OnCast(target))
            return false;
        // Only talents present at cast time are upgraded; one added later keeps its own ratio.
        foreach(var buff in target.buffList)
        {
            if(buff is TalentGetShieldWhenKillWithMelee)
            {
                (buff as TalentGetShieldWhenKillWithMelee).Upgrade(addValue);
            }
        }
        return true;
    }

    public override void OnRemoveInside()
    {
        base.OnRemoveInside();
        foreach (var buff in target.buffList)
        {
            if (buff is TalentGetShieldWhenKillWithMelee)
            {
                (buff as TalentGetShieldWhenKillWithMelee).Upgrade(-addValue);
            }
        }
    }
}
