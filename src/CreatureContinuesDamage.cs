using UnityEngine;
using Mirror;
using System.Collections.Generic;

/// <summary>
/// Creature continues damage.
/// </summary>
public class CreatureContinuesDamage : DamageObject
{
    /// <summary>
    /// The inteval.
    /// </summary>
    private readonly float interval = 0.5f;
    /// <summary>
    /// The damage data.
    /// </summary>
    private Dictionary<Collider2D, float> damageData = new Dictionary<Collider2D, float>();

    /// <summary>
    /// Raises the enable event.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        // Old hit times are cleared so a pooled object does not carry cooldowns into its next use.
        damageData.Clear();
    }

    /// <summary>
    /// Update the specified object.
    /// </summary>
    protected override void Update()
    {
        base.Update();
    }

    /// <summary>
    /// Make sure the object inside don't destroy itself.
    /// </summary>
    /// <param name="other">Other.</param>
    public override void OnTriggerEnter2DInside(Collider2D other)
    {
    }

    /// <summary>
    /// Raises the trigger stay2 d event.
    /// </summary>
    /// <param name="collision">Collision.</param>
    private void OnTriggerStay2D(Collider2D collision)
    {
        if (!NetworkServer.active)
        {
            return;
        }
        // Only trigger colliders are counted, which are assumed to be creature hitboxes.
        if (!collision.isTrigger)
        {
            return;
        }
        // Each collider is hit at most once every 0.5 s for as long as it stays inside.
        if (!damageData.ContainsKey(collision) || damageData[collision] + interval < Time.time)
        {
            if (CanTrigger(collision))
            {
                DetectDamage(collision);
            }
            // The time is stored even when CanTrigger refuses, so that collider is checked again
            // only after the interval.
            if (damageData.ContainsKey(collision))
            {
                damageData[collision] = Time.time;
            }
            else
            {
                damageData.Add(collision, Time.time);
            }
        }
    }
}
