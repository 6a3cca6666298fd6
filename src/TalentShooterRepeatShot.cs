/// <summary>
/// Sets the shootCount of the player's current skill, handled as a BBShooterItem, to a fixed repeat
/// count and restores the saved earlier count on removal. The constructor turns a negative count
/// into 1 but keeps 0, so -2 becomes 1. The cast saves the old count before writing the new one,
/// and fails with a logged error if no skill is set.
/// </summary>
public class TalentShooterRepeatShot : TalentBuff
{
    private int repeatCount;
    private int previousCount;

    public TalentShooterRepeatShot(int value)
    {
        if(value<0)
        {
            value = 1;
        }
        repeatCount = value;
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
        BBShooterItem bbShooterItem = playerObject.currentSkill as BBShooterItem;
        previousCount = bbShooterItem.shootCount;
        bbShooterItem.shootCount = repeatCount;
        return true;
    }

    public override void OnRemoveInside()
    {
        base.OnRemoveInside();
        ((target as PlayerObject).currentSkill as BBShooterItem).shootCount = previousCount; 
    }
}
