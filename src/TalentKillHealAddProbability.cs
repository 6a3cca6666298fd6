/// <summary>
/// Raises the kill-heal probability on the player's BuffHealWhenKill spawn buff by the constructor
/// amount when cast, and lowers it by the same amount on removal, so each instance takes back only
/// its own share. The cast returns false if the base cast refuses or no spawn buff is set, logging
/// an error in the second case.
/// </summary>
public class TalentKillHealAddProbability : TalentBuff
{
    private float changeValue;

    public TalentKillHealAddProbability(float value)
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
        if (playerObject.currentSpawnBuff == null)
        {
            UnityEngine.Debug.LogError("Need setup SpawnBuff!");
            return false;
        }
        (playerObject.currentSpawnBuff as BuffHealWhenKill).Probability += changeValue;
        return true;
    }

    public override void OnRemoveInside()
    {
        base.OnRemoveInside();
        ((target as PlayerObject).currentSpawnBuff as BuffHealWhenKill).Probability -= changeValue;
    }
}
