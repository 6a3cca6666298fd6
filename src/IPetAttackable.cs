/*
 * Exposes a faction, two transforms, a CanHurt flag and a velocity for implementers.
 */
using UnityEngine;

public interface IPetAttackable
{
    Faction Faction { get; }
    
    Transform Transform { get; }
    
    Transform Center { get; }
    
    bool CanHurt { get; }
    
    Vector3 Velocity { get; }
}
