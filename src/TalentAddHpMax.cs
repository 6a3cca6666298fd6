/*
 * Talent that raises the target's max HP through MaxHPChange on cast and lowers it by the same
 * amount on removal. It works on any creature.
 */
using UnityEngine;

public class TalentAddHpMax : TalentBuff
{
    private float addHpMax;


    public TalentAddHpMax(float addHpMax)
    {
        this.addHpMax = addHpMax;
    }
    public override bool OnCast(CreatureObject target)
    {
        if (!base.OnCast(target))
            return false;
        target.MaxHPChange(addHpMax);
        return true;
    }

    public override void OnRemoveInside()
    {
        base.OnRemoveInside();
        target.MaxHPChange(-addHpMax);
    }
}
