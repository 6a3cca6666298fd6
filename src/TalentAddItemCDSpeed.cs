/*
 * Talent that changes the player's item cooldown speed by a fixed amount on cast and reverses it
 * with the negated amount on removal.
 */
using UnityEngine;

public class TalentAddItemCDSpeed : TalentBuff
{
    private float addSpeed;

    public TalentAddItemCDSpeed(float addSpeed)
    {
        this.addSpeed = addSpeed;
    }
    public override bool OnCast(CreatureObject target)
    {
        if (!base.OnCast(target))
            return false;

        var player = target as PlayerObject;
        player.ChangeItemCDSpeed(addSpeed);

        return true;
    }

    public override void OnRemoveInside()
    {
        base.OnRemoveInside();
        var player = target as PlayerObject;
        player.ChangeItemCDSpeed(-addSpeed);

    }
}
