/*
 * Base for hit effects: the three virtual hooks do nothing here, and subclasses override the stage
 * they need.
 */
using Mirror;
using UnityEngine;
using SimpleJSON;

public class Effect
{
    /// <summary>
    /// Subclasses that switch on Timing ignore the values they do not list.
    /// </summary>
    public enum Timing
    {
        OnHit,
        OnCrit,
        OnKill,
    }

    /// <summary>
    /// Subclasses copy this onto the buffs they create.
    /// </summary>
    public int ID;

    public virtual void OnCast(DamageObject dmgSource)
    {
        return;
    }

    public virtual void OnDamageBefore(DamageObject dmgSource, CreatureObject dmgTarget)
    {
        return;
    }

    public virtual void OnDamageAfter(DamageObject dmgSource, CreatureObject dmgTarget, DamageInfo dmgInfo)
    {
        return;
    }
}
