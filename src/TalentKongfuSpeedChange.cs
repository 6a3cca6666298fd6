/// <summary>
/// Adds the constructor amount to the addSpeed field of the player's current skill, handled as a
/// PandaaKongfuItem, and subtracts the same amount on removal. The cast returns false if the base
/// cast refuses, and logs an error and returns false when no skill is set.
/// </summary>
public class TalentKongfuSpeedChange : TalentBuff
{
    private float changeValue;

    public TalentKongfuSpeedChange(float value)
    {
        changeValue = value;
    }

    public override bool OnCast(CreatureObject target)
    {
        if(!base.OnCast(target))
        {
            return false;
        }

        PlayerObject playerObject = target as PlayerObject;
        if(playerObject.currentSkill == null)
        {
            UnityEngine.Debug.LogError("Need setup skill!");
            return false;
        }
        (playerObject.currentSkill as PandaaKongfuItem).addSpeed += changeValue;
        return true;
    }

    public override void OnRemoveInside()
    {
        base.OnRemoveInside();
        ((target as PlayerObject).currentSkill as PandaaKongfuItem).addSpeed -= changeValue;
    }
}
