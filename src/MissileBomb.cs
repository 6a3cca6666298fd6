/*
 * Explosive barrel that reports whether it is worth aiming at. It is aimable only when no living
 * player is within 2.5 units and at least one living creature outside the Player faction is. The
 * aim point sits slightly above its center.
 */
using Mirror;
using UnityEngine;

public class MissileBomb : BreakableObject, IAimable
{
    public bool CanAim
    {
        get
        {
            // One mask combines the Enemy, Neutral and Player layers, so a single overlap query
            // finds all three kinds.
            Collider2D[] colliders = Physics2D.OverlapCircleAll(transform.position, 2.5f, 1 << LayerMask.NameToLayer("Enemy") | 1 << LayerMask.NameToLayer("Neutral") | 1 << LayerMask.NameToLayer("Player"));
            System.Collections.Generic.List<CreatureObject> list = new System.Collections.Generic.List<CreatureObject>();
            foreach (var collider in colliders)
            {
                // GetComponentInParent maps child colliders to their creature. A creature with
                // several colliders can be listed more than once, which does not change the checks
                // below.
                CreatureObject creature = collider.GetComponentInParent<CreatureObject>();
                if (creature != null && creature.isAlive)
                {
                    list.Add(creature);
                }
            }
            // Any living PlayerObject in range vetoes aiming, whatever else is nearby.
            foreach (var creature in list)
            {
                if (creature.isAlive && creature is PlayerObject)
                {
                    return false;
                }
            }

            foreach (var creature in list)
            {
                // Only creatures whose faction is not Player count, so a Player-faction creature
                // that is not a PlayerObject neither vetoes nor enables aiming.
                if (creature.isAlive && creature.Faction != Faction.Player)
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Aims 0.6 units above the transform position.
    /// </summary>
    public Vector3 AimPos { get => transform.position + Vector3.up * 0.6f; }

    public float AimPriority => 0f; // 爆炸桶优先级最低 有人火箭一定会炸
}
