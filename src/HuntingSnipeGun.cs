/*
 * Declares its own weapon type with no members, so it behaves as NormalRangedWeapon.
 */
using UnityEngine;


public class HuntingSnipeGun : NormalRangedWeapon
{
}
