/// <summary>
/// Turns on bullet clearing for the player's current skill, handled as an AreaStunItem, and turns
/// it off again on removal. The flag is a plain true or false, so removing any one instance clears
/// it even if another instance is still active.
/// </summary>
public class TalentShakeClearBullet : TalentBuff
{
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
        (playerObject.currentSkill as AreaStunItem).isClearBullet = true;
        return true;
    }

    public override void OnRemoveInside()
    {
        base.OnRemoveInside();
        ((target as PlayerObject).currentSkill as AreaStunItem).isClearBullet = false;
    }
}
