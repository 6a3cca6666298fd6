/*
 * On the server, makes enemy bullets move in a sine pattern. Weapons with a non-player owner get
 * the movement buff on setup and lose it on unset, and non-player-faction emitters get it at init.
 */
using NorbeVex;

public class SineBulletGameMode : GameMode
{
    public SineBulletGameMode()
    {
        describeTerm = "hardMode_bulletsouls";
    }

    public override void Load()
    {
        base.Load();

        // Clients return before registering, and Unload repeats the check, so removal happens only
        // where listeners were added.
        if (!Mirror.NetworkServer.active)
        {
            return;
        }

        EventDispatcher.Instance.AddListener<WeaponSetupEvent>(OnWeaponSetup);
        EventDispatcher.Instance.AddListener<WeaponUnsetEvent>(OnWeaponUnset);
        EventDispatcher.Instance.AddListener<EmitterInitEvent>(OnEmitterInit);
    }

    public override void Unload()
    {
        base.Unload();
        if (!Mirror.NetworkServer.active)
        {
            return;
        }
        EventDispatcher.Instance.RemoveListener<WeaponSetupEvent>(OnWeaponSetup);
        EventDispatcher.Instance.RemoveListener<WeaponUnsetEvent>(OnWeaponUnset);
        EventDispatcher.Instance.RemoveListener<EmitterInitEvent>(OnEmitterInit);
    }

    void OnWeaponSetup(WeaponSetupEvent e)
    {
        if (!(e.weapon.owner is PlayerObject))
        {
            e.weapon.AddBuff(new BulletMovementSineWeaponBuff());
        }
    }

    void OnWeaponUnset(WeaponUnsetEvent e)
    {
        if (!(e.weapon.owner is PlayerObject))
        {
            e.weapon.RemoveBuff<BulletMovementSineWeaponBuff>();
        }
    }

    void OnEmitterInit(EmitterInitEvent e)
    {
        if (e.emitter.Faction != Faction.Player)
        {
            // Emitters are matched by faction and weapons by owner type, and this list entry has
            // no matching removal.
            e.emitter.buffList.Add(new BulletMovementSineWeaponBuff());
        }
    }
}
