/*
 * Talent that raises increaseRangeRatio of the player's current skill, taken as an AutoTrackItem,
 * by a fixed ratio on cast. The same ratio is subtracted on removal.
 */
using UnityEngine;

public class TalentAutoTrackIncreaseBulletRange : TalentBuff {
    float increaseValueRatio;

    public TalentAutoTrackIncreaseBulletRange(float value)
    {
        this.increaseValueRatio = value;
    }


    public override bool OnCast(CreatureObject target)
    {
        if (!base.OnCast(target))
            return false;
        var player = target as PlayerObject;
        // Without a current skill, an error is logged and the cast reports failure without
        // changing anything.
        if (player.currentSkill == null)
        {
            Debug.LogError("Need setup skill!");
            return false;
        }

        (player.currentSkill as AutoTrackItem).increaseRangeRatio += increaseValueRatio;
        return true;
    }

    public override void OnRemoveInside()
    {
        base.OnRemoveInside();
        ((target as PlayerObject).currentSkill as AutoTrackItem).increaseRangeRatio -= increaseValueRatio;
    }
}
