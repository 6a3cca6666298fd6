/*
 * Raises a player's energy heal rate multiple by a fixed amount while the buff is active and takes
 * the same amount back on removal.
 */
using Mirror;
using UnityEngine;
using SimpleJSON;

public class BuffEnergyBoost : ResidentBuff
{
    private float boostValue;
    /// <summary>
    /// Default boost is 2, so a multiple of 1 becomes 3 while active and returns to 1 afterwards.
    /// </summary>
    public BuffEnergyBoost() : this(2f) { }

    public BuffEnergyBoost(float value) { boostValue = value; }

    public override bool OnCast(CreatureObject target)
    {
        if (!base.OnCast(target)) return false;
        // Explicit cast; a target that is not a PlayerObject throws here.
        PlayerObject player = (PlayerObject)target;
        player.NetworkenergyHealRateMultiple = player.energyHealRateMultiple + boostValue;
        return true;
    }

    public override void OnRemoveInside()
    {
        base.OnRemoveInside();
        PlayerObject player = (PlayerObject)target;
        player.NetworkenergyHealRateMultiple = player.energyHealRateMultiple - boostValue;
    }

    protected override object[] GetSerializeVarArray()
    {
        return new object[] { boostValue };
    }
}
