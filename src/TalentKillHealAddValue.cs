/// <summary>
/// Adds the constructor amount to the heal value of the player's BuffHealWhenKill spawn buff when
/// cast and subtracts it on removal, so stacked instances sum: two instances of 5 add 10, and
/// removing one leaves 5. The cast fails with a logged error if no spawn buff is set.
/// </summary>
public class TalentKillHealAddValue : TalentBuff
{
    private float changeValue;

    public TalentKillHealAddValue(float value)
    {
        changeValue = value;
    }

    public override bool OnCast(CreatureObject target)
    {
        if (!base.OnCast(target))
        {
            return false;
        }

        PlayerObject playerObject = target as PlayerObject;
        if (playerObject.currentSpawnBuff == null)
        {
            UnityEngine.Debug.LogError("Need setup SpawnBuff!");
            return false;
        }
        (playerObject.currentSpawnBuff as BuffHealWhenKill).HealValue += changeValue;
        return true;
    }

    public override void OnRemoveInside()
    {
        base.OnRemoveInside();
        ((target as PlayerObject).currentSpawnBuff as BuffHealWhenKill).HealValue -= changeValue;
    }
}
