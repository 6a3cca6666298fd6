/*
 * Exposes an integer ID and a Faction, the same pair AttackInfo and DamageInfo carry.
 */
using UnityEngine;

public interface IFaction
{
    int ID { get; }
    Faction Faction { get; }
}
