using Mirror;
using UnityEngine;

/// <summary>
/// Charge math damage.
/// </summary>
public class ChargeMathDamage : ChargeDamage
{
    /// <summary>
    /// The attack duration.
    /// </summary>
    public float attackDuration = 0.5f;
    /// <summary>
    /// The emitter.
    /// </summary>
    public BulletEmitter emitter;
    //Record last attack time.
    private float lastAttackTime;

    /// <summary>
    /// Begins the view.
    /// </summary>
    protected override void BeginView()
    {
        if (owner != null)
        {
            // The lock key must match the one in HideView or the owner stays unable to move.
            owner.SetCanNotMove("ChargeMagicDamage");
            owner.Idle();
        }
        lastAttackTime = Time.time;
    }

    /// <summary>
    /// Hides the view.
    /// </summary>
    protected override void HideView()
    {
        if (owner != null)
        {
            owner.SetCanMove("ChargeMagicDamage");
        }
    }

    /// <summary>
    /// Update the view.
    /// </summary>
    protected override void UpdateView()
    {
        if (!NetworkServer.active)
        {
            return;
        }
        if (lastAttackTime + attackDuration < Time.time)
        {
            lastAttackTime = Time.time;
            // Init builds a new effectList, so the AddRange below does not pile up across shots.
            emitter.Init(ID, Faction);
            emitter.damage = damage;
            emitter.critRate = critRate;
            emitter.critMultiple = critMultiple;
            emitter.force = force;
            emitter.range = range;
            emitter.effectList.AddRange(effectList);
            // Each burst goes in a random direction between 0 and 360 degrees.
            emitter.Emit(Quaternion.Euler(0, 0, Random.Range(0f, 360f)) * Vector3.right);
            RpcEmitParticle(emitter.transform.position);
        }
    }

    /// <summary>
    /// Rpcs the emit particle.
    /// </summary>
    /// <param name="pos">Position.</param>
    [ClientRpc]
    private void RpcEmitParticle(Vector3 pos)
    {
        emitter.EmitParticle(pos);
    }
}
