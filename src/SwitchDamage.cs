/*
 * Implements a switchable damage zone whose collider starts disabled until SwitchOn is called.
 * Start takes the ID and faction of the creature it sits under. Every damageInterval, each
 * collider overlapping the zone is passed to OnTriggerEnter2D, so a target that stays inside is
 * hit again on each tick instead of once. SwitchOff disables the collider again.
 */
using UnityEngine;

public class SwitchDamage : DamageObject
{
    public float damageInterval = 1;
    Collider2D area;
    float dmgTimer;
    SoundMod sound;

    protected override void Awake()
    {
        base.Awake();
        area = GetComponent<Collider2D>();
        area.enabled = false;
    }

    protected override void Start()
    {
        base.Start();
        var owner = GetComponentInParent<CreatureObject>();
        if (owner != null)
        {
            // Keeps this object's own damage but sets force and crit rate to 0.
            Init(owner.ID, owner.Faction, damage, 0, 0);
        }
        dmgTimer = 0;
        sound = GetComponent<SoundMod>();
    }

    protected override void Update()
    {
        base.Update();
        dmgTimer += Time.deltaTime;
        if (dmgTimer > damageInterval)
        {
            dmgTimer = 0;
            ContactFilter2D contactFilter = default(ContactFilter2D);
            contactFilter.useTriggers = true;
            contactFilter.SetLayerMask(Physics2D.GetLayerCollisionMask(gameObject.layer));
            contactFilter.useLayerMask = true;
            // At most 20 overlapping colliders on this layer's collision layers are handled per
            // tick.
            Collider2D[] colliders = new Collider2D[20];
            int count = Physics2D.OverlapCollider((Collider2D)area, contactFilter, colliders);
            for (int i = 0; i < count; i++)
            {
                OnTriggerEnter2D(colliders[i]);
            }
        }
    }

    public void SwitchOn()
    {
        // The sound plays on each switch-on when a SoundMod is present.
        area.enabled = true;
        if (sound != null)
        {
            sound.Play();
        }
    }

    public void SwitchOff()
    {
        area.enabled = false;
    }
}
