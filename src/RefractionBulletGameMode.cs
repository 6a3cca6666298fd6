/*
 * On the server, adds a refraction buff to enemy bullets. Weapons get it when set up on a
 * non-player owner and lose it when unset, and emitters outside the player faction get it in their
 * buff list at init.
 */
using NorbeVex;

public class RefractionBulletGameMode : GameMode
{
    public RefractionBulletGameMode()
    {
        describeTerm = "hardMode_bulletRefraction";
    }

    public override void Load()
    {
        base.Load();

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
        // Weapons are filtered by owner type and emitters by faction, so a weapon held by any
        // creature other than a PlayerObject qualifies.
        if (!(e.weapon.owner is PlayerObject))
        {
            e.weapon.AddBuff(new WeaponBuffBulletRefraction());
        }
    }

    void OnWeaponUnset(WeaponUnsetEvent e)
    {
        if (!(e.weapon.owner is PlayerObject))
        {
            e.weapon.RemoveBuff<WeaponBuffBulletRefraction>();
        }
    }

    void OnEmitterInit(EmitterInitEvent e)
    {
        if (e.emitter.Faction != Faction.Player)
        {
            // Added straight to buffList, with no matching removal.
            e.emitter.buffList.Add(new WeaponBuffBulletRefraction());
        }
    }
}
