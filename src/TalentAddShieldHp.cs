/*
 * Talent that raises the hp of the player's current skill, taken as a BoborotShieldItem, by a
 * fixed amount and lowers it on removal.
 */
using UnityEngine;

public class TalentAddShieldHp : TalentBuff {

    float increaseValue;
    public TalentAddShieldHp(float value)
    {
        this.increaseValue = value;
    }

    public override bool OnCast(CreatureObject target)
    {
        if (!base.OnCast(target))
            return false;
        var player = target as PlayerObject;
        // Without a current skill, an error is logged and the cast reports failure without
        // changing anything.
        if(player.currentSkill==null)
        {
            Debug.LogError("Need setup skill!");
            return false;
        }

        (player.currentSkill  as BoborotShieldItem).hp += increaseValue;

        return true;
    }

    public override void OnRemoveInside()
    {
        base.OnRemoveInside();
        ((target as PlayerObject).currentSkill as BoborotShieldItem).hp -= increaseValue;
    }
}
