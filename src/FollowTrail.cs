/*
 * Attaches a particle trail to a target transform. Each frame it combines the target's rotation
 * with the trail's own starting rotation, places the trail at the target plus a rotated offset,
 * and copies the target's scale. SetTarget snaps to the target and starts playback one frame
 * later. When the target is destroyed or inactive, emission stops.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FollowTrail : MonoBehaviour
{
    public Vector3 offset;
    private Quaternion rotation;
    private Transform target;
    private ParticleSystem particle;

    private void Awake() {
        // Base orientation, recorded once at Awake, that the target's rotation is applied on top
        // of.
        rotation = transform.rotation;
        particle = GetComponent<ParticleSystem>();
    }

    public void SetTarget(Transform target) {
        this.target = target;
        transform.rotation = target.rotation * rotation;
        // The offset turns with the target; for example, offset (1,0,0) on a target rotated 90
        // degrees about z ends up at the target position plus (0,1,0).
        transform.position = target.position + target.rotation * offset;

        StartCoroutine(WaitToPlay());
    }

    private IEnumerator WaitToPlay() {
        yield return 0;
        particle.Play();
    }

    public void HideTrail() {
        particle.Stop();
    }

    void Update() {
        if (target == null || target.gameObject.activeInHierarchy == false) {
            if (particle.isPlaying == true) {
                HideTrail();
            }
            return;
        }

        transform.rotation = target.rotation * rotation;
        transform.position = target.position + target.rotation * offset;
        transform.localScale = target.localScale;
    }
}
