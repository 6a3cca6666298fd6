/*
 * Adds a fixed amount to the target's initial move speed while active and subtracts it on removal.
 */
using Mirror;
using UnityEngine;
using SimpleJSON;

public class BuffSpeedUp : ResidentBuff
{
    private float upValue;
    /// <summary>
    /// Default increase is 1.5.
    /// </summary>
    public BuffSpeedUp() : this(1.5f) { }

    public BuffSpeedUp(float value) { upValue = value; }

    protected override object[] GetSerializeVarArray()
    {
        // upValue is serialized so a restored buff reapplies the same amount.
        return new object[] { upValue };
    }

    public override bool OnCast(CreatureObject target)
    {
        if (!base.OnCast(target)) return false;
        target.moveSpeedInitial += upValue;
        return true;
    }

    public override void OnRemoveInside()
    {
        base.OnRemoveInside();
        target.moveSpeedInitial -= upValue;
    }
}
