/*
 * Bundles the data for one attack; GeneratedNetworkCode writes these six fields in declaration
 * order.
 */
using UnityEngine;

public struct AttackInfo
{
    public int ownerID;
    public Faction faction;
    public Vector3 aimPivot;
    public Vector2 direction;
    public int accumulatedLevel;
    public float critRateAdd;
}
