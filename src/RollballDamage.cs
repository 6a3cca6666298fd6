/*
 * Implements a ball-shaped bullet bound to a RollBall. On every peer it shows a sign while its
 * speed is under 2. On the server it disappears when its RollBall is gone. After travelling 4 it
 * also disappears when it is too close to or too far from the owner, or from the RollBall if there
 * is no owner, or after 10 seconds with a smoke puff. On disable it runs resetAction once and then
 * clears it.
 */
using Mirror;
using System;
using UnityEngine;

public class RollballDamage : BulletInteractiveBall
{
    public GameObject sign;
    [HideInInspector]
    public RollBall rollBall;
    public Action resetAction;
    float timer = 0;
    protected override void OnEnable()
    {
        base.OnEnable();
        timer = 0;
    }

    protected override void MoveUpdate()
    {
        base.MoveUpdate();
        sign.SetActive(speed < 2);
        // 客户端不进行以下
        if (!NetworkServer.active)
        {
            return;
        }

        timer += Time.deltaTime;
        if (rollBall == null)
        {
            // 滚珠消失，则子弹直接消失
            gameObject.SetActive(false);
            NetworkServer.UnSpawn(gameObject);
        }
        else if (distance >= 4)
        {
            // The thresholds are squared distances: 1 means within 1 unit, and 1000 means beyond
            // about 31.6 units.
            float distSqr = ((rollBall.owner != null ? (Vector2)rollBall.owner.transform.position : (Vector2)rollBall.transform.position) - (Vector2)transform.position).sqrMagnitude;
            if (distSqr < 1 || distSqr > 1000)
            {
                // 距离太近了，太远了就隐藏
                gameObject.SetActive(false);
                NetworkServer.UnSpawn(gameObject);
            }
            else if (timer > 10)
            {
                // 10秒之后消失
                PoolManager.SharedInstance.GetEntity(GlobalConstant.KeyFXSmokeS).transform.position = transform.position;
                // The smoke is spawned on the server here and on clients through the RPC.
                ClientManager.Instance.RpcSpawnWithTransform(GlobalConstant.KeyFXSmokeS, transform.position);
                gameObject.SetActive(false);
                NetworkServer.UnSpawn(gameObject);
            }
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        if (resetAction != null)
        {
            resetAction();
        }
        // Clearing it keeps a pooled reuse from calling an old callback.
        resetAction = null;
    }
}
