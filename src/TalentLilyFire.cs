/// <summary>
/// Writes the constructor distance into the player's current skill, handled as a SecondGunItem,
/// replacing rather than adding to the existing value. Removal sets the distance to 0, not to the
/// value it held before the cast. The cast fails with a logged error if no skill is set.
/// </summary>
public class TalentLilyFire : TalentBuff
{
    private float distance;

    public TalentLilyFire(float distance)
    {
        this.distance = distance;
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
            UnityEngine.Debug.LogError("Need setup Skill!");
            return false;
        }
        (playerObject.currentSkill as SecondGunItem).distance = distance;
        return true;
    }

    public override void OnRemoveInside()
    {
        base.OnRemoveInside();
        ((target as PlayerObject).currentSkill as SecondGunItem).distance = 0;
    }
}
