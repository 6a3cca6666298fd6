/// <summary>
/// Adds the constructor amount to the target's moveSpeedInitial when cast and subtracts it on
/// removal. It works on any CreatureObject, needs no player or skill, and fails only if the base
/// cast refuses.
/// </summary>
public class TalentSpeedChange : TalentBuff
{
    private float addSpeed;

    public TalentSpeedChange(float addSpeed)
    {
        this.addSpeed = addSpeed;
    }

    public override bool OnCast(CreatureObject target)
    {
        if(!base.OnCast(target))
        {
            return false;
        }
        target.moveSpeedInitial += addSpeed;
        return true;
    }

    public override void OnRemoveInside()
    {
        base.OnRemoveInside();
        target.moveSpeedInitial -= addSpeed;
    }
}
