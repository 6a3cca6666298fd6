using Mirror;

/// <summary>
/// Swallows every mutually exclusive damage object it touches, unspawning and hiding it, and plays
/// the suck sound if one is set.
/// </summary>
public class SuckDamage : MeleePeriodDamage
{
    public SoundMod suckSoundMod;

    protected override void DamageMutex(DamageObject dmg)
    {
        NetworkServer.UnSpawn(dmg.gameObject);
        dmg.gameObject.SetActive(false);
        if (suckSoundMod != null)
        {
            suckSoundMod.Play();
        }
    }
}
