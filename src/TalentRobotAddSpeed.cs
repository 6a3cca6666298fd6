/// <summary>
/// Adds the constructor amount to moveSpeed on the player's current skill, handled as a
/// CallRobotItem, and subtracts it on removal, so stacked instances sum and undo one by one. The
/// cast returns false if the base cast refuses, and logs an error and returns false when no skill
/// is set.
/// </summary>
public class TalentRobotAddSpeed : TalentBuff
{
    private float changeValue;

    public TalentRobotAddSpeed(float value)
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
        (playerObject.currentSkill as CallRobotItem).moveSpeed += changeValue;
        return true;
    }


    public override void OnRemoveInside()
    {
        base.OnRemoveInside();
        ((target as PlayerObject).currentSkill as CallRobotItem).moveSpeed -= changeValue;
    }
}
