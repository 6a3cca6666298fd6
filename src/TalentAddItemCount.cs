/*
 * Talent that raises countMax of the player's current skill by a fixed number on cast and lowers
 * it on removal. Each call acts on whatever skill is current at that moment.
 */
using UnityEngine;

public class TalentAddItemCount : TalentBuff {

    private int count;

    public TalentAddItemCount(int count)
    {
        this.count = count;
    }
    
    public override bool OnCast(CreatureObject target)
    {
        if (!base.OnCast(target))
            return false;
        var player = target as PlayerObject;

        player.currentSkill.countMax += count;

        return true;
    }

    public override void OnRemoveInside()
    {
        base.OnRemoveInside();
        var player = target as PlayerObject;

        player.currentSkill.countMax -= count;

    }

}
