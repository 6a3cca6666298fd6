/// <summary>
/// Adds the constructor amount to the attack-speed multiplier of the player's current skill,
/// handled as a PandaaKongfuItem, and subtracts it again on removal, so stacked instances add up
/// and undo separately. The cast returns false if the base cast refuses, or logs an error when no
/// skill is set.
/// </summary>
public class TalentKongfuAddAttackSpeedRatio : TalentBuff
{
    private float changeValue;


    public TalentKongfuAddAttackSpeedRatio(float value)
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
        (playerObject.currentSkill as PandaaKongfuItem).attackSpeedMutiply += changeValue;
        return true;
    }

    public override void OnRemoveInside()
    {
        base.OnRemoveInside();
        ((target as PlayerObject).currentSkill as PandaaKongfuItem).attackSpeedMutiply -= changeValue;
    }
}
