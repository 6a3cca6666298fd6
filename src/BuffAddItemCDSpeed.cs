/*
 * Changes a player's item cool-down speed by upValue while the buff lasts. OnCast applies the
 * value and OnRemoveInside applies its negation, so the two calls cancel out, and
 * GetSerializeVarArray hands back the constructor's single value.
 */
using Mirror;
using UnityEngine;

public class BuffAddItemCDSpeed : ResidentBuff
{
    private float upValue;
    
    public BuffAddItemCDSpeed(float value)
    {
        upValue = value;
    }

    public override bool OnCast(CreatureObject target)
    {
        if (!base.OnCast(target))
        {
            return false;
        }
        ((PlayerObject)target).ChangeItemCDSpeed(upValue);
        return true;
    }

    public override void OnRemoveInside()
    {
        base.OnRemoveInside();
        ((PlayerObject)target).ChangeItemCDSpeed(-upValue);
    }

    protected override object[] GetSerializeVarArray()
    {
        return new object[] {upValue};
    }
}
