/*
 * Adds changeValue to every weapon's reloadRateMultiple and takes it off again; the default
 * constructor uses 0.3.
 */
using NorbeVex;
using UnityEngine;

public class BuffAddWeaponReloadRate : ResidentBuffWeapon
{
    private float changeValue;
    
    public float ReloadRateAddValue
    {
        get { return changeValue; }
        // Changing the value takes the old amount off every weapon before adding the new one, so
        // weapons never keep both; going from 0.3 to 0.5, each weapon loses 0.3 and then gains
        // 0.5.
        set
        {
            RemoveAllWeapon();
            changeValue = value;
            AddAllWeapon();
        }
    }

    public BuffAddWeaponReloadRate() : this(0.3f) { }

    public BuffAddWeaponReloadRate(float changeValue)
    {
        this.changeValue = changeValue;
    }
    
    protected override void AddWeapon(Weapon weapon)
    {
        weapon.reloadRateMultiple += changeValue;
    }

    protected override void RemoveWeapon(Weapon weapon)
    {
        weapon.reloadRateMultiple -= changeValue;
    }
}
