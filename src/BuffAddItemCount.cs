/*
 * Adds count to the countMax of the player's currentSkill on cast and subtracts it on removal. The
 * skill is read at each call, so both change whichever skill is current at that moment;
 * GetSerializeVarArray returns the constructor's count.
 */
using UnityEngine;

public class BuffAddItemCount : ResidentBuff
{
    private int count;

    public BuffAddItemCount(int count)
    {
        this.count = count;
    }

    public override bool OnCast(CreatureObject target)
    {
        if (!base.OnCast(target))
        {
            return false;
        }
        ((PlayerObject)target).currentSkill.countMax += count;
        return true;
    }

    public override void OnRemoveInside()
    {
        base.OnRemoveInside();
        ((PlayerObject)target).currentSkill.countMax -= count;
    }

    protected override object[] GetSerializeVarArray()
    {
        return new object[] {count};
    }
}
