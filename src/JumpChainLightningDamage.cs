using System.Collections;
using System.Collections.Generic;
using Mirror;
using UnityEngine;

/// <summary>
/// Chain lightning. From where it was fired it strikes the nearest hostile creature within
/// jumpRange (the first within firstAngle degrees of its heading), then jumps from that one to
/// the next nearest, jumpInterval seconds apart, up to jumpTimes strikes. Creatures behind a wall
/// and those already in the list are skipped; each one struck is added to the list. The bolt
/// ends when nothing is left to jump to.
/// </summary>
public class JumpChainLightningDamage : DamageObject
{
    public int jumpTimes = 4;
    public float jumpRange = 6f;
    public float firstAngle = 60f;
    public float jumpInterval = 0.1f;

    private LineRenderer line;

    protected override void Awake()
    {
        base.Awake();
        category = DamageCategory.Range;
        line = GetComponent<LineRenderer>();
    }

    /// <summary>
    /// Starts the chain; hitList holds the creatures it must not strike (those it strikes are
    /// added).
    /// </summary>
    public void StartJump(List<CreatureObject> hitList)
    {
        StopAllCoroutines();
        StartCoroutine(JumpCoroutine(hitList ?? new List<CreatureObject>()));
    }

    // Touching does nothing; the chain strikes on its own.
    public override void OnTriggerEnter2DInside(Collider2D other)
    {
    }

    IEnumerator JumpCoroutine(List<CreatureObject> hitList)
    {
        // One frame lets the weapon place and aim the bolt first.
        yield return null;
        Vector3 from = transform.position;
        Vector2 heading = transform.right;
        for (int i = 0; i < jumpTimes; i++)
        {
            Collider2D hitbox;
            CreatureObject next = FindNext(from, hitList, i == 0 ? heading : (Vector2?)null, out hitbox);
            if (next == null)
            {
                break;
            }
            hitList.Add(next);
            Vector3 to = next.Center.position;
            if (NetworkServer.active)
            {
                forceVector = (to - from).normalized * force;
                DetectDamage(hitbox);
            }
            if (line != null)
            {
                line.positionCount = 2;
                line.SetPosition(0, from);
                line.SetPosition(1, to);
            }
            from = to;
            transform.position = to;
            yield return new WaitForSeconds(jumpInterval);
        }
        if (NetworkServer.active)
        {
            EndDamage();
        }
    }

    private CreatureObject FindNext(Vector3 from, List<CreatureObject> hitList, Vector2? heading, out Collider2D hitbox)
    {
        int wallMask = (1 << LayerMask.NameToLayer("Terrain")) | (1 << LayerMask.NameToLayer("Default"));
        CreatureObject nearest = null;
        hitbox = null;
        float min = float.MaxValue;
        foreach (var col in Physics2D.OverlapCircleAll(from, jumpRange))
        {
            if (!IsHitbox(col) || !CanTrigger(col))
            {
                continue;
            }
            CreatureObject creature = col.GetComponentInParent<IDamageable>() as CreatureObject;
            if (creature == null || hitList.Contains(creature))
            {
                continue;
            }
            Vector2 offset = creature.Center.position - from;
            if (heading.HasValue && Vector2.Angle(heading.Value, offset) > firstAngle)
            {
                continue;
            }
            if (Physics2D.Linecast(from, creature.Center.position, wallMask))
            {
                continue;
            }
            if (offset.sqrMagnitude < min)
            {
                min = offset.sqrMagnitude;
                nearest = creature;
                hitbox = col;
            }
        }
        return nearest;
    }
}
