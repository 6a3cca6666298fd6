/// <summary>
/// Adds the constructor amount to the hp of the player's current skill, handled as a CallRobotItem,
/// and subtracts it on removal, so an amount of 20 on top of 100 gives 120 and returns to 100
/// afterwards. The cast fails with a logged error if no skill is set.
/// </summary>
public class TalentRobotAddHp : TalentBuff
{
    private float changeValue;

    public TalentRobotAddHp(float value)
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
        (playerObject.currentSkill as CallRobotItem).hp += changeValue;
        return true;
    }


    public override void OnRemoveInside()
    {
        base.OnRemoveInside();
        ((target as PlayerObject).currentSkill as CallRobotItem).hp -= changeValue;
    }
}
