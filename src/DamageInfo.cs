/*
 * Holds one hit's owner, faction, damage, crit flag, category, attribute, force vector and
 * position; GeneratedNetworkCode serializes them in this order.
 */
using UnityEngine;

public struct DamageInfo
{
    public int ownerID;
    public Faction faction;
    public float damage;
    public bool isCrit;
    public DamageCategory category;
    public NorbeVex.DamageAttribute attribute;
    public Vector2 forceVector;
    public Vector3 position;
}
