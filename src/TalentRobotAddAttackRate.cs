/// <summary>
/// Adds the constructor amount to addAttackRate on the player's current skill, handled as a
/// CallRobotItem, and subtracts the same amount on removal, so several instances stack and undo one
/// by one. The cast returns false if the base cast refuses, or logs an error when no skill is set.
/// </summary>
public class TalentRobotAddAttackRate : TalentBuff
{
    private float changeValue;

    public TalentRobotAddAttackRate(float value)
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
        if (playerObject.currentSkill == null)
        {
            UnityEngine.Debug.LogError("Need setup skill!");
            return false;
        }
        (playerObject.currentSkill as CallRobotItem).addAttackRate += changeValue;
        return true;
    }

    public override void OnRemoveInside()
    {
        base.OnRemoveInside();
        ((target as PlayerObject).currentSkill as CallRobotItem).addAttackRate -= changeValue; 
    }
}
