/*
 * Sends a breakable character flying when it is hit. The server starts the move and the kickout
 * animation, then repeats them on clients through an RPC.
 */
using DG.Tweening;
using I2.Loc;
using Mirror;
using Pathfinding;
using PlayerVariable;
using Sirenix.Utilities;
using NorbeVex;
using Spine.Unity;
using UnityEngine;


public class SCboyObject : BreakableObject
{
    public GameObject chatPanel;
    private float rate = 25;
    private float flyTimeScale = 2;

    public override void OnDamage(DamageInfo damageInfo) {
        if (chatPanel != null) {
            chatPanel.SetActive(false);
        }

        var dir = damageInfo.forceVector.normalized;
        // A hit with no force vector picks a random direction, so the character still flies off.
        if (dir == Vector2.zero) {
            dir = Quaternion.Euler(0, 0, Random.Range(0, 360)) * Vector2.right;
        }

        // Moves rate × 10 = 250 units over 10 seconds, which is 25 units per second, while the
        // looping kickout animation plays at double speed.
        transform.DOMove(transform.position + (Vector3)dir * rate * 10, 10);
        GetComponent<SkeletonAnimation>().state.SetAnimation(0, "kickout", true).TimeScale = flyTimeScale;

        RpcOnDamage(dir);
    }

    [ClientRpc]
    private void RpcOnDamage(Vector3 dir) {
        // On a host the server has already started the tween, so the RPC skips it there to avoid
        // running it twice.
        if (NetworkServer.active) {
            return;
        }

        transform.DOMove(transform.position + dir * rate * 10, 10);
        GetComponent<SkeletonAnimation>().state.SetAnimation(0, "kickout", true).TimeScale = flyTimeScale;
    }
}
