using NorbeVex;
using UnityEngine;

/// <summary>
/// One queued damage number: where, how much, whether it was a crit, and its element.
/// </summary>
public struct HurtNumberData
{
    public Vector3 pos;
    public float num;
    public bool isCrit;
    public DamageAttribute attribute;
}
