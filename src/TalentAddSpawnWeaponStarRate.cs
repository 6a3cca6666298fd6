/*
 * Talent that raises InitalStarRate by a fixed value for weapon-list entries whose keyName matches
 * either equipped weapon slot. It then refreshes the player's current weapon.
 */
using UnityEngine;

public class TalentAddSpawnWeaponStarRate : TalentBuff {
    int value;

    public TalentAddSpawnWeaponStarRate(int value)
    {
        this.value = value;
    }

    public override bool OnCast(CreatureObject target)
    {
        if (!base.OnCast(target))
            return false;
        var player = target as PlayerObject;

        foreach(var weapon in player.weaponList)
        {
            // && binds tighter than ||, so this reads: first slot set and key matches it, or
            // second slot set and key matches it. Empty slots are skipped.
            if(player.weapon != null && weapon.keyName == player.weapon.GetComponent<Weapon>().keyName || player.weapon2 != null && weapon.keyName == player.weapon2.GetComponent<Weapon>().keyName)
            {
                weapon.InitalStarRate += value;
            }
        }
        player.UpdateCurrentWeapon();
        return true;
    }
}
