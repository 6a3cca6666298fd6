/*
 * A breakable car loses one HP per hit, whatever the damage, and breaks at zero. Each hit that
 * does not break it picks at random between alerting nearby enemies and dropping coins. Client
 * RPCs play a Spine animation to match each outcome. When loaded from storage as already broken,
 * it skips the hit logic and replays the door-drop animation a frame later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using NorbeVex;
using Spine.Unity;
using Mirror;

public class DestoryedCar : BreakableObject, IAimable
{
    public SkeletonAnimation sk;
    public GameObject alertParticle;

    public int coinAmount = 6;

    /// <summary>
    /// These are the weights given to GlobalFunction.Choose. The switch below treats result 0 as
    /// the alert branch and result 1 as the coin branch.
    /// </summary>
    private float[] probs = new float[] { 20f, 80f };
    private const float dropEnemyProbs = 20f;
    private const float dropCoinProbs = 80f;
    public bool CanAim => true;

    public Vector3 AimPos => transform.position;

    public float AimPriority => -1f;

    public override void OnDamage(DamageInfo damageInfo)
    {
        if (isBreak)
            return;

        // Each hit removes exactly 1 HP, so HP counts hits rather than damage.
        HP--;

        if (HP <= 0)
        {
            Breaking(damageInfo.forceVector);
            return;
        }

        switch (GlobalFunction.Choose(probs))
        {
            case 0:
                RpcAlert();
                // Alerts every collider on the Enemy layer within 12 units whose parents include a
                // CreatureObject. A creature with several colliders in range gets SendAlert once
                // per collider.
                int mask = 1 << LayerMask.NameToLayer("Enemy");
                foreach (var collider in Physics2D.OverlapCircleAll(transform.position, 12f, mask))
                {
                    var damageable = collider.GetComponentInParent<CreatureObject>();
                    if (damageable == null)
                        continue;

                    damageable.SendAlert();
                }
                break;
            case 1:
                RpcDropCoin();
                // The integer Random.Range excludes its maximum, so with coinAmount 6 this drops 1
                // to 5 coins.
                CoinDropEvent coinEvent = new CoinDropEvent(Random.Range(1, coinAmount), transform.position);
                coinEvent.direction = new Vector3(-1f, -1f, 0f);
                EventDispatcher.Instance.Raise(coinEvent);
                break;
        }
    }

    [ClientRpc]
    private void RpcAlert()
    {
        var effect = PoolManager.SharedInstance.GetEntity(alertParticle);
        effect.transform.position = transform.position;

        sk.state.SetAnimation(1, "shake_with_light", false);
    }

    [ClientRpc]
    private void RpcDropCoin()
    {
        sk.state.SetAnimation(1, "hit", false);
    }

    public override void Breaking(Vector2 force)
    {
        HandleInteraction(force);
        RpcBreaking();
        isBreak = true;
    }

    [ClientRpc]
    private void RpcBreaking()
    {
        // Clears tracks and resets the bones so a leftover hit or shake on track 1 cannot distort
        // the door_drop pose.
        sk.state.ClearTracks();
        sk.skeleton.SetBonesToSetupPose();
        sk.state.SetAnimation(0, "door_drop", false);
    }

    public override void OnDeserializeItem()
    {
        // A stored isBreak of true marks the object broken with HP 0, so later OnDamage calls
        // return at once.
        if ((bool)storageItem.GetData("isBreak"))
        {
            StartCoroutine(BreakCoroutine());
            HP = 0f;
            isBreak = true;
        }
    }

    private IEnumerator BreakCoroutine()
    {
        // Waits one frame before sending the RPC instead of calling it directly from
        // OnDeserializeItem.
        yield return null;
        RpcBreak();
    }

    [ClientRpc]
    private void RpcBreak()
    {
        sk.state.SetAnimation(0, "door_drop", false);
    }
}
