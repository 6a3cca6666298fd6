/*
 * Talent that adds a fixed number to a hunter player's spawnPetCount on cast and subtracts it on
 * removal.
 */
using UnityEngine;

public class TalentHoundIncreaseCount : TalentBuff
{
    int changeCount;

    public TalentHoundIncreaseCount(int value)
    {
        this.changeCount = value;
    }

    public override bool OnCast(CreatureObject target)
    {
        if (!base.OnCast(target))
            return false;

        var hunter = target as HunterPlayerObject;
        // For example a spawn count of 1 with 2 added becomes 3.
        hunter.spawnPetCount += changeCount;

        return true;
    }

    public override void OnRemoveInside()
    {
        base.OnRemoveInside();
        var hunter = target as HunterPlayerObject;
        hunter.spawnPetCount -= changeCount;
    }
}
