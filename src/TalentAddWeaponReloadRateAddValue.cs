/*
 * Talent that adds a fixed value to ReloadRateAddValue of the player's current spawn buff, taken
 * as BuffAddWeaponReloadRate. Removal subtracts the same value.
 */
using UnityEngine;

public class TalentAddWeaponReloadRateAddValue : TalentBuff {

	float changeValue;
	public TalentAddWeaponReloadRateAddValue(float value)
	{
		this.changeValue = value;
	}
	public override bool OnCast(CreatureObject target)
	{
		if (!base.OnCast(target))
			return false;

		var player = target as PlayerObject;

		// Without a spawn buff, an error is logged and the cast reports failure without changing
		// anything.
		if(player.currentSpawnBuff == null)
		{
			Debug.LogError("Need setup SpawnBuff!");
			return false;
		}
		(player.currentSpawnBuff as BuffAddWeaponReloadRate).ReloadRateAddValue += changeValue;

		return true;
	}

	public override void OnRemoveInside()
	{
		base.OnRemoveInside();

		var player = target as PlayerObject;

		(player.currentSpawnBuff as BuffAddWeaponReloadRate).ReloadRateAddValue -= changeValue;
	}
}
