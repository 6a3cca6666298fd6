/*
 * Talent that lengthens activeDuration of the player's current skill by a fixed amount on cast and
 * shortens it by the same amount on removal.
 */
using UnityEngine;

public class TalentIncreaseSkillDuration : TalentBuff {
    float increaseValue;

    public TalentIncreaseSkillDuration(float increaseValue)
    {
        this.increaseValue = increaseValue;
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

        player.currentSkill.activeDuration += increaseValue;
        return true;
    }

    public override void OnRemoveInside()
    {
        base.OnRemoveInside();
        (target as PlayerObject).currentSkill.activeDuration -= increaseValue;
    }
}
