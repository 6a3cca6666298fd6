/*
 * Exposes an aim priority, whether aiming is currently allowed, and a Vector3 position to aim at.
 */
using UnityEngine;

public interface IAimable
{
    float AimPriority { get; }
    bool CanAim { get; }
    Vector3 AimPos { get; }
}
