/// <summary>
/// Swaps the range of the player's current skill, handled as an AreaStunItem, for the constructor
/// value rather than adding to it. OnCast first saves the range it finds and removal writes that
/// saved value back: a range of 3 with a value of 5 becomes 5, then returns to 3. The cast fails
/// with a logged error if no skill is set.
/// </summary>
public class TalentShakeIncreaseRange : TalentBuff
{
    private float changeValue;
    private float previousValue;

    public TalentShakeIncreaseRange(float value)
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
        AreaStunItem item = playerObject.currentSkill as AreaStunItem;
        previousValue = item.range;
        item.range =changeValue;
        return true;
    }

    public override void OnRemoveInside()
    {
        base.OnRemoveInside();
        ((target as PlayerObject).currentSkill as AreaStunItem).range = previousValue;
    }
}
