/*
 * Talent that raises a player's maximum weapon buff count by a fixed number while active and
 * lowers it on removal. Targets that are not players are left unchanged.
 */
using UnityEngine;

public class TalentAddBuffCount : TalentBuff
{
    private int count;
    public TalentAddBuffCount(int count)
    {
        this.count = count;
    }

    public override bool OnCast(CreatureObject target)
    {
        if (!base.OnCast(target))
            return false;

        var player = target as PlayerObject;
        // Written through the networked setter; for example a max of 3 with count 2 becomes 5.
        if(player!=null)
            player.NetworkweaponBuffCountMax = player.weaponBuffCountMax + count;

        return true;
    }

    public override void OnRemoveInside()
    {
        base.OnRemoveInside();
        var player = target as PlayerObject;
        if (player != null)
            player.NetworkweaponBuffCountMax = player.weaponBuffCountMax - count;
    }

}
