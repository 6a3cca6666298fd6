/*
 * Tutorial buff that records a weapon pickup by setting one flag in an array shared with its
 * creator.
 */
using Mirror;
using UnityEngine;

public class GuideBuffPickupWeapon : Buff
{
    private bool[] bools;
    private int index;

    public GuideBuffPickupWeapon(bool[] bools, int index)
    {
        this.bools = bools;
        this.index = index;
    }

    public override void OnAddWeapon(Weapon weapon)
    {
        base.OnAddWeapon(weapon);
        // The array is shared by reference, so the creator sees the flag; index must be within its
        // bounds.
        bools[index] = true;
    }
}
