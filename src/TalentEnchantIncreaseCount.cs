/*
 * Talent that raises count of the player's current skill, taken as an AreaEnchantItem, by a fixed
 * number on cast. The same number is subtracted on removal.
 */
using UnityEngine;

public class TalentEnchantIncreaseCount : TalentBuff {

    private int changeCount;

    public TalentEnchantIncreaseCount(int value)
    {
        this.changeCount = value;
    }
    public override bool OnCast(CreatureObject target)
    {
        if (!base.OnCast(target))
            return false;

        var player = target as PlayerObject;
        // Without a current skill, an error is logged and the cast reports failure without
        // changing anything.
        if (player.currentSkill == null)
        {
            Debug.LogError("Need setup skill!");
            return false;
        }

        (player.currentSkill as AreaEnchantItem).count += changeCount;

        
        return true;
    }

    public override void OnRemoveInside()
    {
        base.OnRemoveInside();
        ((target as PlayerObject).currentSkill as AreaEnchantItem).count -= changeCount;
    }
}
