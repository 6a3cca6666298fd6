/*
 * Creature whose fire attack follows Spine animation events: fire_out starts the particle on
 * clients, fire_damage turns on the damage object, and fire_end, death or a stun during the fire
 * turns both off.
 */
using MEC;
using Mirror;
using Spine;
using UnityEngine;
using NorbeVex;

public class DragonfruitObject : CreatureObject {
    public DamageObject dmg;
    public ParticleSystem particle;
    private Coroutine fireCoroutine;

    public override void Init(int? id = null) {
        base.Init(id);
        dmg.gameObject.SetActive(false);
        // Each Init adds EndFire to OnDead, so the fire stops when the creature dies.
        OnDead += EndFire;
    }

    protected override void OnSpineEvent(TrackEntry trackEntry, Spine.Event e) {
        base.OnSpineEvent(trackEntry, e);
        if (e.Data.Name == "fire_out") {
            RpcActiveFireParticle(true);
        } else if (e.Data.Name == "fire_damage") {
            dmg.gameObject.SetActive(true);
        } else if (e.Data.Name == "fire_end") {
            EndFire();
        }
    }

    public void EndFire() {
        dmg.gameObject.SetActive(false);
        RpcActiveFireParticle(false);
    }

    public override void Stun(string key, bool stopSpine = true) {
        base.Stun(key, stopSpine);
        // A playing particle means the creature is mid-fire, so the stun cancels the fire and
        // returns the creature to idle.
        if (particle.isPlaying) {
            EndFire();
            Idle();
        }
    }

    [ClientRpc]
    private void RpcActiveFireParticle(bool isActive) {
        if (isActive) {
            particle.Play();
        } else {
            particle.Stop();
        }
    }
}
