/*
 * Turns a DropObject into a bomb: Fire launches it. When the drop lands, the server waits `delay`
 * seconds, creates the explosion, and plays its effect locally and on clients. It then unspawns
 * the object and deactivates it. The OnDropEnd handler is attached on enable and removed on
 * disable, so a pooled bomb holds at most one handler.
 */
using Mirror;
using System.Collections;
using UnityEngine;

public class DropBomb : NetworkBehaviour
{
    public AOECreater explosion;
    public float delay;

    public void Fire(Vector2 direction) {
        var drop = GetComponent<DropObject>();
        if (drop != null) {
            drop.SetDirection(direction);
        }
    }

    private void OnEnable() {
        var drop = GetComponent<DropObject>();
        if (drop != null) {
            drop.OnDropEnd += OnEnd;
        }
    }

    private void OnDisable() {
        var drop = GetComponent<DropObject>();
        if (drop != null) {
            drop.OnDropEnd -= OnEnd;
        }
    }

    private void OnEnd() {
        // Only the server creates the explosion; clients get just the effect through
        // RpcAoeCreateFX.
        if (!NetworkServer.active) {
            return;
        }
        StartCoroutine(CreateExplosion());
    }

    IEnumerator CreateExplosion() {
        yield return new WaitForSeconds(delay);

        // init explosion with fixed 0 id
        explosion.Init(0, Faction.Neutral, null);
        explosion.Create();
        explosion.CreateFX();
        RpcAoeCreateFX();

        // Deactivating after unspawning triggers OnDisable, which detaches the drop-end handler
        // before the object is reused.
        NetworkServer.UnSpawn(gameObject);
        gameObject.SetActive(false);
    }

    // RpcCreateFX would have not args, just call it.
    [ClientRpc]
    private void RpcAoeCreateFX() {
        explosion.CreateFX();
    }
}
