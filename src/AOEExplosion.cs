using Mirror;
using UnityEngine;

/// <summary>
/// One-shot area hit. Taken from the pool and set with Init (and Setup for its radius), it
/// explodes on its next Update where it then stands, hitting every target within radius once
/// with knockback pointing away from the centre, and then goes back to the pool.
/// </summary>
public class AOEExplosion : DamageObject
{
    public float radius = 1.5f;
    private bool isArmed;

    protected override void Awake()
    {
        base.Awake();
        category = DamageCategory.AOE;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        isArmed = true;
    }

    protected override void Update()
    {
        base.Update();
        if (isArmed)
        {
            Explode();
        }
    }

    public void Setup(float radius)
    {
        this.radius = radius;
    }

    /// <summary>
    /// Explodes now: the server hits every target within radius, then the damage ends.
    /// </summary>
    public void Explode()
    {
        isArmed = false;
        if (NetworkServer.active)
        {
            foreach (var collider in Physics2D.OverlapCircleAll(transform.position, radius))
            {
                if (!IsHitbox(collider) || !CanTrigger(collider))
                {
                    continue;
                }
                forceVector = (collider.transform.position - transform.position).normalized * force;
                DetectDamage(collider);
            }
        }
        EndDamage();
    }

    // Targets are hit by Explode only, never by touching the explosion's own collider.
    public override void OnTriggerEnter2DInside(Collider2D other)
    {
    }
}
