/*
 * Drives a cube minion that crouches and then leaps. SquareAttack jumps toward a target, and on
 * the animation's hitGround event it creates an AOE hit and spawns a pooled poison object.
 * TurnEndShow leaps back to the spot recorded in Init. Both scale the attack animation on track 1
 * to fit the given time and start the move a quarter of the way into it.
 */
using System.Collections;
using DG.Tweening;
using Mirror;
using NorbeVex;
using Spine;
using UnityEngine;

public class DrameLinSquareObject : DrameLinMinonObject
{
    public AOECreater aoeCreater;
    public GameObject poisonPrefab;
    public GameObject bodyDamage;
    private Vector3 turnBackPos;

    public override void Init(int? id = null)
    {
        base.Init(id);

        idleAnimation = "cubeStyleIdle";
        moveAnimation = "cubeStyleRun";

        // Home spot the cube leaps back to at turn end.
        turnBackPos = transform.position;
    }

    protected override IEnumerator TurnEndShow()
    {
        float idleToAttackTime = 1f;
        float attackTime = 0.8f;
        PlayAnimation(0, "cubeStyleAttackReady", true);
        yield return new WaitForSeconds(idleToAttackTime);

        TrackEntry result = PlayAnimation(1, "cubeStyleAttack", false, true);
        // Scales the clip to last attackTime, so a 1.6 s clip over 0.8 s plays at 2.0.
        result.TimeScale = result.Animation.Duration / attackTime;

        bool isHitGround = false;
        result.Event += (x,y) =>
        {
            if (y.Data.Name == "hitGround")
            {
                isHitGround = true;
            }
        };

        float jumpDuration = attackTime / 4;
        yield return new WaitForSeconds(jumpDuration);

        float moveTime = attackTime / 3;
        Move((turnBackPos - transform.position) / moveTime, moveTime);

        // The turn ends only once the landing event has fired.
        while (!isHitGround)
        {
            yield return 0;
        }
    }

    public void SquareAttack(Vector3 targetPos, float warningDuration, float duration)
    {
        StartCoroutine(SquareAttackCoroutine(targetPos, warningDuration, duration));
    }

    IEnumerator SquareAttackCoroutine(Vector3 targetPos, float warningDuration, float duration)
    {
        // Behavior is paused so nothing else moves the cube during the leap.
        behavior.enabled = false;
        Idle();

        PlayAnimation(0, "cubeStyleAttackReady", true);
        yield return new WaitForSeconds(warningDuration);
        bodyDamage.SetActive(false);

        var result = PlayAnimation(1, "cubeStyleAttack", false, true);
        RpcSetTrackTimeScale(result.Animation.Duration / duration);
        result.Event += (x, y) =>
        {
            if (y.Data.Name == "hitGround")
            {
                aoeCreater.Init(ID, Faction);
                aoeCreater.Create();
                RpcAoeCreateFX();
                var go = PoolManager.SharedInstance.GetTempEntity(poisonPrefab);
                go.transform.position = Center.position;
                var damageObject = go.GetComponent<DamageObject>();
                damageObject.Init(ID, Faction, damageObject.damage);
                NetworkServer.Spawn(go);
            }
        };

        // With duration 1.2 the move starts at 0.3 s and lasts 0.4 s, and the coroutine ends at
        // 1.2 s, when body damage and behavior come back.
        float jumpDuration = duration / 4;
        yield return new WaitForSeconds(jumpDuration);

        float moveTime = duration / 3;
        Move((targetPos - transform.position) / moveTime, moveTime);

        yield return new WaitForSeconds(duration - jumpDuration);

        bodyDamage.SetActive(true);

        Idle();

        behavior.enabled = true;
    }

    [ClientRpc]
    private void RpcSetTrackTimeScale(float timeScale)
    {
        // Applies only if track 1 is still playing the attack clip on that client.
        var te = spine.state.GetCurrent(1);
        if (te != null && te.Animation.Name == "cubeStyleAttack")
        {
            te.TimeScale = timeScale;
        }
    }

    [ClientRpc]
    private void RpcAoeCreateFX()
    {
        aoeCreater.CreateFX();
    }
}
