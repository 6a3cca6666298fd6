/*
 * Talent that adds a fixed amount to a player's energy heal rate multiple on cast and subtracts it
 * on removal. Both writes go through the networked setter.
 */
using UnityEngine;

public class TalentAddEnergyHealRateMultiple : TalentBuff
{
    private float addEnergyHealRateMultiple;
    public TalentAddEnergyHealRateMultiple(float addEnergyHealRateMultiple)
    {
        this.addEnergyHealRateMultiple = addEnergyHealRateMultiple;
    }

    public override bool OnCast(CreatureObject target)
    {
        if (!base.OnCast(target))
            return false;

        var player = target as PlayerObject;
        // For example 1.0 plus 0.5 gives 1.5; removal subtracts the same 0.5.
        player.NetworkenergyHealRateMultiple = player.energyHealRateMultiple+addEnergyHealRateMultiple;

        return true;
    }


    public override void OnRemoveInside()
    {
        base.OnRemoveInside();
        var player = target as PlayerObject;
        player.NetworkenergyHealRateMultiple = player.energyHealRateMultiple - addEnergyHealRateMultiple;
    }
}
