/*
 * Adds a fixed amount of energy through EnergyChange on cast and subtracts the same amount on
 * removal.
 */
using Mirror;
using UnityEngine;
using SimpleJSON;

public class BuffEnergyUp : ResidentBuff
{
    private float upValue;
    /// <summary>
    /// Default is 1 energy.
    /// </summary>
    public BuffEnergyUp() : this(1f) { }

    public BuffEnergyUp(float value) { upValue = value; }

    public override bool OnCast(CreatureObject target)
    {
        if (!base.OnCast(target)) return false;
        (target as PlayerObject).EnergyChange(upValue);
        return true;
    }

    public override void OnRemoveInside()
    {
        base.OnRemoveInside();
        (target as PlayerObject).EnergyChange(-upValue);
    }

    protected override object[] GetSerializeVarArray()
    {
        return new object[] { upValue };
    }
}
