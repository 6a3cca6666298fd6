/*
 * Raises the target's maximum HP by a fixed amount while active and lowers it by the same amount
 * on removal.
 */
using Mirror;
using UnityEngine;
using SimpleJSON;

public class BuffHpUp : ResidentBuff
{
    private float upValue;
    /// <summary>
    /// Default increase is 2.
    /// </summary>
    public BuffHpUp() : this(2f) { }

    public BuffHpUp(float value) { upValue = value; }

    public override bool OnCast(CreatureObject target)
    {
        if (!base.OnCast(target)) return false;
        target.MaxHPChange(upValue);
        return true;
    }

    public override void OnRemoveInside()
    {
        base.OnRemoveInside();
        target.MaxHPChange(-upValue);
    }

    protected override object[] GetSerializeVarArray()
    {
        return new object[] { upValue };
    }
}
