/*
 * Widens a player's coin magnet range by changeValue while active and narrows it by the same
 * amount on removal.
 */
using Mirror;
using UnityEngine;

public class BuffMagnetMoney : ResidentBuff
{
    public float changeValue = 36.5f;

    public override bool OnCast(CreatureObject target)
    {
        if (!base.OnCast(target)) return false;
        (target as PlayerObject).ChangeMagnetCoinRange(changeValue);
        return true;
    }

    public override void OnRemoveInside()
    {
        base.OnRemoveInside();
        (target as PlayerObject).ChangeMagnetCoinRange(-changeValue);
    }
}
