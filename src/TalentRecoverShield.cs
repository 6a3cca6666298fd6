/// <summary>
/// Adds the constructor amount to healCooldown on a PonponPlayerObject target and subtracts it on
/// removal. The field belongs to the player itself, yet the cast still needs a current skill and
/// fails with a logged error when none is set.
/// </summary>
public class TalentRecoverShield : TalentBuff
{
    private float cooldownValue;

    public TalentRecoverShield(float value)
    {
        cooldownValue = value;
    }


    public override bool OnCast(CreatureObject target)
    {
        if(!base.OnCast(target))
        {
            return false;
        }
        PonponPlayerObject player = target as PonponPlayerObject;
        if (player.currentSkill == null)
        {
            UnityEngine.Debug.LogError("Need setup skill!");
            return false;
        }
        player.healCooldown += cooldownValue;
        return true;
    }

    public override void OnRemoveInside()
    {
        base.OnRemoveInside();
        (target as PonponPlayerObject).healCooldown -= cooldownValue;
    }
}
