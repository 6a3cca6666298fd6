/// <summary>
/// Sets the sectorCount of the player's current skill, handled as a BBShooterItem, to a fixed value
/// and restores the saved earlier count on removal. The constructor turns a negative value into 1
/// but keeps 0, so -3 becomes 1. The cast saves the old count before writing the new one, and fails
/// with a logged error if no skill is set.
/// </summary>
public class TalentShooterSectorShot : TalentBuff
{
    private int sectorCount;
    private int previousCount;

    public TalentShooterSectorShot(int value)
    {
        if (value < 0)
        {
            value = 1;
        }
        sectorCount = value;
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
        BBShooterItem item = playerObject.currentSkill as BBShooterItem;
        previousCount = item.sectorCount;
        item.sectorCount = sectorCount;
        return true;
    }

    public override void OnRemoveInside()
    {
        base.OnRemoveInside();
        ((target as PlayerObject).currentSkill as BBShooterItem).sectorCount = previousCount;
    }
}
