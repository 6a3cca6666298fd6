using System.Collections.Generic;
using Mirror;
using UnityEngine;

/// <summary>
/// Instant beam. On its first Update after being enabled it shoots from where it stands along
/// transform.right up to range: every target on the line is hit once, a wall stops the beam, and
/// while remainTimes is above zero the beam bounces off the wall and goes on with what is left
/// of range. The beam stays visible for duration seconds, then the damage ends.
/// </summary>
public class LaserBeam : DamageObject
{
    public float range = 20f;
    public float duration = 0.2f;
    /// <summary>
    /// Bounces each beam starts with.
    /// </summary>
    public int refractionTimes;
    /// <summary>
    /// Bounces left for this beam.
    /// </summary>
    [HideInInspector]
    public int remainTimes;

    private LineRenderer line;
    private bool isFired;
    private float timer;

    protected override void Awake()
    {
        base.Awake();
        category = DamageCategory.Range;
        line = GetComponent<LineRenderer>();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        isFired = false;
        timer = 0;
    }

    public override void Init(int ownerID, Faction faction, float? damage = null, float force = 0f, float critRate = 0f, float critMultiple = GlobalConstant.DefaultCritMultiple, List<Effect> effectList = null)
    {
        // Reset first, so refraction effects cast by the base Init add to it.
        remainTimes = refractionTimes;
        base.Init(ownerID, faction, damage, force, critRate, critMultiple, effectList);
    }

    protected override void Update()
    {
        base.Update();
        if (!isFired)
        {
            isFired = true;
            Fire();
        }

        timer += Time.deltaTime;
        if (timer > duration && NetworkServer.active)
        {
            EndDamage();
        }
    }

    private void Fire()
    {
        int wallMask = (1 << LayerMask.NameToLayer("Default")) | (1 << LayerMask.NameToLayer("Terrain"));
        List<Vector3> points = new List<Vector3>();
        Vector2 origin = transform.position;
        Vector2 dir = transform.right;
        float left = range;
        int bounces = remainTimes;
        points.Add(origin);

        while (true)
        {
            RaycastHit2D wall = Physics2D.Raycast(origin, dir, left, wallMask);
            float length = wall ? wall.distance : left;
            if (NetworkServer.active)
            {
                foreach (var hit in Physics2D.RaycastAll(origin, dir, length))
                {
                    if (IsHitbox(hit.collider) && CanTrigger(hit.collider))
                    {
                        forceVector = dir * force;
                        DetectDamage(hit.collider);
                    }
                }
            }
            Vector2 end = origin + dir * length;
            points.Add(end);

            if (!wall || bounces <= 0 || left - length <= 0)
            {
                break;
            }
            bounces--;
            left -= length;
            dir = Vector2.Reflect(dir, wall.normal);
            // Starting a little off the wall keeps the next cast from meeting it at distance zero.
            origin = wall.point + dir * 0.01f;
        }

        // The line takes world positions, Unity's default for a LineRenderer.
        if (line != null)
        {
            line.positionCount = points.Count;
            for (int i = 0; i < points.Count; i++)
            {
                line.SetPosition(i, points[i]);
            }
        }
    }
}
