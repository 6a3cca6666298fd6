/*
 * Talent that adds a fixed value to a hunter player's petAddDamageMultiple on cast and subtracts
 * it on removal.
 */
using UnityEngine;

public class TalentAddPetDamageMultiple : TalentBuff {
    float changeValue;
    public TalentAddPetDamageMultiple(float value)
    {
        this.changeValue = value;
    }
    public override bool OnCast(CreatureObject target)
    {
        if (!base.OnCast(target))
            return false;


        var hunter = target as HunterPlayerObject;
        // For example 0.2 plus 0.1 gives 0.3 while the talent is active.
        hunter.petAddDamageMultiple += changeValue;

        return true;
    }

    public override void OnRemoveInside()
    {
        base.OnRemoveInside();

        var hunter = target as HunterPlayerObject;
        hunter.petAddDamageMultiple -= changeValue;
    }
}
