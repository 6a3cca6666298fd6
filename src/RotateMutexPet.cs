/*
 * Gives a player-faction pet a rebound damage object that is activated on Init and bound to the
 * pet's ID and faction. The pet plays its attack animation whenever that object raises
 * OnDamageMutex.
 */
using Mirror;
using UnityEngine;

public class RotateMutexPet : CreatureObject
{
    public DamageObject reboundDamage;

    protected override void Awake()
    {
        base.Awake();
        Faction = Faction.Player;
    }

    public override void Init(int? id = null)
    {
        base.Init(id);
        reboundDamage.gameObject.SetActive(true);
        reboundDamage.Init(ID, Faction, reboundDamage.damage, 0, 0, 2);
        reboundDamage.OnDamageMutex += delegate
        {
            PlayAnimation(1, "attack");
        };
    }
}
