/// <summary>
/// Sets IsReleaseDodge on a MiraiPlayerObject target when cast and clears it on removal. It takes
/// no value and does not check whether a skill is set.
/// </summary>
public class TalentRobotReleaseDodge : TalentBuff
{
    public override bool OnCast(CreatureObject target)
    {
        if(!base.OnCast(target))
        {
            return false;
        }

        (target as MiraiPlayerObject).IsReleaseDodge = true;
        return true;
    }

    public override void OnRemoveInside()
    {
        base.OnRemoveInside();
        (target as MiraiPlayerObject).IsReleaseDodge = false;
    }
}
