/*
 * Talent that calls EnergyChange on the player with a fixed amount on cast, and with its negative
 * on removal.
 */
using UnityEngine;

public class TalentAddEnergyMax : TalentBuff {

    private float addEnergyMax;

    public TalentAddEnergyMax(float addEnergyMax)
    {
        this.addEnergyMax = addEnergyMax;
    }

    public override bool OnCast(CreatureObject target)
    {
        if (!base.OnCast(target))
            return false;
        var player = target as PlayerObject;

        player.EnergyChange(addEnergyMax);

        return true;
    }

    public override void OnRemoveInside()
    {
        base.OnRemoveInside();
        var player = target as PlayerObject;
        player.EnergyChange(-addEnergyMax);
    }
}
