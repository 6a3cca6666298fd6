/*
 * Runs a shielded creature that switches to broken-shield animations once its hit points drop
 * below 4. Hurt sets isBroken and starts BreakShield, which pauses the behavior component for the
 * length of the "broken_shield" animation and then passes isBroken to it as a variable. The damage
 * collider is toggled on clients through RpcActiveDamage and is switched off on Init, on breaking
 * and on death.
 */
using System.Collections;
using Mirror;
using UnityEngine;

public class LitchiObject : CreatureObject
{
    public GameObject breakParticle;

    public Collider2D DamageCollider;

    /// <summary>
    /// Makes the shield break happen once per life; Init clears it and restores the normal idle and
    /// run animations.
    /// </summary>
    private bool isBroken;

    public override void Init(int? id = null)
    {
        base.Init(id);
        this.isBroken = false;
        this.idleAnimation = "idle";
        this.moveAnimation = "run";
        this.Idle();
        this.ActiveDamage(false);
    }

    protected override void OnSpineEvent(Spine.TrackEntry trackEntry, Spine.Event e)
    {
        base.OnSpineEvent(trackEntry, e);
        if (e.Data.Name == "shield_break")
        {
            this.RpcSpawnBreakParticle();
        }
    }

    [ClientRpc]
    private void RpcSpawnBreakParticle()
    {
        var entity = PoolManager.SharedInstance.GetEntity(this.breakParticle);
        entity.transform.position = this.Center.position;
    }

    protected override void Hurt(DamageInfo damageInfo)
    {
        base.Hurt(damageInfo);
        // Example: a hit taking CurrentHp from 5 to 3 passes this check once; later hits skip it
        // because isBroken is already true.
        if (this.isAlive && !this.isBroken && this.CurrentHp < 4)
        {
            this.isBroken = true;
            this.idleAnimation = "broken_shield_idle";
            this.moveAnimation = "broken_shield_run";
            this.StartCoroutine(this.BreakShield());
        }
    }

    private IEnumerator BreakShield()
    {
        this.ActiveDamage(false);
        this.Idle();
        // Behavior is disabled and its coroutines stopped so it cannot drive animations or attacks
        // while the break animation plays.
        this.behavior.enabled = false;
        this.behavior.StopAllCoroutines();
        var te = this.spine.state.SetAnimation(0, "broken_shield", false);
        yield return new WaitForSeconds(te.Animation.Duration);
        this.behavior.enabled = true;
        this.behavior.SetVariableValue("isBroken", this.isBroken);
    }

    public void ActiveDamage(bool value)
    {
        this.RpcActiveDamage(value);
    }

    [ClientRpc]
    private void RpcActiveDamage(bool value)
    {
        this.DamageCollider.gameObject.SetActive(value);
    }

    protected override IEnumerator ShowDeadFX(bool isKilled)
    {
        this.ActiveDamage(false);
        yield return this.StartCoroutine(base.ShowDeadFX(isKilled));
    }

}
