/*
 * Subscribes to the OnDamageEnd event of the DamageObject on the same object, and removes the
 * handler again in OnDestroy. When the event fires, it takes a hit effect from the pool and plays
 * the optional SoundMod. It then copies the sorting order of the nearest Renderer on this object
 * or a parent, and places the effect at the reported position.
 */
using UnityEngine;

public class DamageEndParticle : MonoBehaviour {
    public GameObject hitParticle;
    private SoundMod soundMod;

    private void Awake() {
        DamageObject damageObject = GetComponent<DamageObject>();
        if (damageObject != null) {
            damageObject.OnDamageEnd += OnDamageEnd;
        }

        soundMod = GetComponent<SoundMod>();
    }

    private void OnDestroy() {
        DamageObject damageObject = GetComponent<DamageObject>();
        if (damageObject != null) {
            damageObject.OnDamageEnd -= OnDamageEnd;
        }
    }

    public void OnDamageEnd(Vector3 pos) {
        if (hitParticle == null) {
            return;
        }

        // When the pool returns nothing, the sound is skipped as well.
        GameObject particle = PoolManager.SharedInstance.GetEntity(hitParticle);
        if (particle == null) {
            return;
        }

        if(soundMod != null) {
            soundMod.Play();
        }

        Renderer renderer = GetComponentInParent<Renderer>();
        if(renderer != null) {
            particle.GetComponent<Renderer>().sortingOrder = renderer.sortingOrder;
        }
        particle.transform.position = pos;
    }
}
