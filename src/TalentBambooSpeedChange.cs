/*
 * Talent that adds a fixed value to bambooAddSpped on a PandaaPlayerObject target on cast, and
 * subtracts it on removal.
 */
using UnityEngine;

public class TalentBambooSpeedChange : TalentBuff {

    float changeValue;
    public TalentBambooSpeedChange(float value)
    {
        this.changeValue = value;
    }
    public override bool OnCast(CreatureObject target)
    {
        if (!base.OnCast(target))
            return false;

        var hunter = target as PandaaPlayerObject;
        hunter.bambooAddSpped += changeValue;
        return true;
    }

    public override void OnRemoveInside()
    {
        base.OnRemoveInside();

        var hunter = target as PandaaPlayerObject;
        hunter.bambooAddSpped -= changeValue;
    }
}
