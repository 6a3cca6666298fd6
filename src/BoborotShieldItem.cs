/*
 * On activation, takes a shield from the pool and places it at the caster's center. It spawns the
 * shield on the network, then gives it the caster's ID and faction plus the configured hp and
 * active duration.
 */
using System.Collections;
using UnityEngine;
using Rewired;
using Mirror;

public class BoborotShieldItem : SkillItem
{
    public GameObject boborotShieldPrefab;
    public float hp = 10;

    public override void Active(HumanoidObject caster, Hashtable data = null)
    {
        base.Active(caster, data);

        GameObject obj = PoolManager.SharedInstance.GetEntity(boborotShieldPrefab);
        obj.transform.position = caster.Center.position;

        NetworkServer.Spawn(obj);

        BoborotShieldDamage boborotShield = obj.GetComponent<BoborotShieldDamage>();
        boborotShield.Init(caster.ID, caster.Faction, 0, 0, 0, 2, null);
        boborotShield.Setup(hp, activeDuration);
    }
}
