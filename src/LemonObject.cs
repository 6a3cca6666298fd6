/*
 * Drives a creature whose laser attack is timed by Spine animation events. The "ready_attack"
 * event shows a warning line on clients, and the "attack" event hides it and starts the charged
 * laser through Mirror client RPCs. Init and the death effect both call EndAttack, so neither the
 * line nor the laser carries over into a new life or past death.
 */
using System.Collections;
using Mirror;
using UnityEngine;

public class LemonObject : CreatureObject
{
    public ChargeLaserDamage chargeLaserDamage;

    public GameObject readyLine;

    protected override void Awake()
    {
        base.Awake();
        // The damage already set on chargeLaserDamage is passed back in, so the laser keeps its
        // configured damage but takes this creature's ID and faction.
        this.chargeLaserDamage.Init(this.ID, this.Faction, this.chargeLaserDamage.damage);
    }

    public override void Init(int? id = null)
    {
        base.Init(id);
        this.EndAttack();
    }

    protected override void OnSpineEvent(Spine.TrackEntry trackEntry, Spine.Event e)
    {
        base.OnSpineEvent(trackEntry, e);
        if (e.Data.Name == "ready_attack")
        {
            this.RpcActiveReadyLine(true);
        }

        if (e.Data.Name == "attack")
        {
            this.RpcActiveReadyLine(false);
            this.RpcCharge(true);
        }
    }

    protected override IEnumerator ShowDeadFX(bool isKilled)
    {
        this.EndAttack();
        yield return this.StartCoroutine(base.ShowDeadFX(isKilled));
    }

    public void EndAttack()
    {
        this.RpcActiveReadyLine(false);
        this.RpcCharge(false);
    }


    [ClientRpc]
    private void RpcActiveReadyLine(bool isActive)
    {
        this.readyLine.SetActive(isActive);
    }

    [ClientRpc]
    private void RpcCharge(bool active)
    {
        if (active)
        {
            this.chargeLaserDamage.Charge(this, 1.5f, 999);
        }
        else
        {
            this.chargeLaserDamage.End();
        }
    }
}
