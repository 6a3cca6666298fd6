/*
 * Handles damage by playing an optional sound and taking a pooled hit effect, placed at the hit
 * position with the sorting order of the nearest Renderer on this object or a parent. On a
 * networked server, the position is also sent to clients through a ClientRpc.
 */
using UnityEngine;
using Mirror;


public class HitParticle : NetworkBehaviour, IDamageable {

    public GameObject hitParticle;
    public SoundMod soundMod;

    private bool isNetwork;

    private void Start() {
        // Unity's object-to-bool conversion, so this is true when a NetworkIdentity component
        // exists.
        isNetwork = (bool)GetComponent<NetworkIdentity>();
    }

    public void OnDamage(DamageInfo damageInfo)
    {
        if(isNetwork && isServer) {
            RpcOnDamage(damageInfo.position);
        }
        OnDamageFunction(damageInfo.position);
    }

    [ClientRpc]
    private void RpcOnDamage(Vector3 targetPos) {
        // The host already ran the effect in OnDamage, so it skips the RPC copy to avoid playing
        // it twice.
        if (isServer) {
            return;
        }
        OnDamageFunction(targetPos);
    }

    private void OnDamageFunction(Vector3 targetPos) {
        if (soundMod != null) {
            soundMod.Play();
        }

        if (hitParticle == null) { 
            return;
        }

        GameObject particle = PoolManager.SharedInstance.GetEntity(hitParticle);
        Renderer renderer = GetComponentInParent<Renderer>();
        if (renderer != null) {
            particle.GetComponent<Renderer>().sortingOrder = renderer.sortingOrder;
        }

        Vector3 pos = transform.position;
        // A zero position counts as "no hit point" and falls back to this object's position, so a
        // real hit exactly at the world origin is placed here too.
        if(targetPos != Vector3.zero) {
            pos = targetPos;
        }

        particle.transform.position = pos;
    }
}
