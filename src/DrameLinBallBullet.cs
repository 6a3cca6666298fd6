/*
 * Moves a damaging bullet from a center outward along one angle, then spirals it back inward while
 * its turning speeds up. When the spiral ends, the bullet is hidden and unspawned.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Mirror;
using UnityEngine;

public class DrameLinBallBullet : DamageObject
{
    public void Fire(Vector3 center, Quaternion rotation, float duration, float range, float rotateRate)
    {
        StartCoroutine(FireCoroutine(center, rotation, duration, range, rotateRate));
    }

    IEnumerator FireCoroutine(Vector3 center, Quaternion rotation, float duration, float range, float rotateRate)
    {
        transform.position = center + rotation * Vector3.right * 3.5f;
        // One fifth of the duration is the outward tween. For example, a duration of 5 gives 1
        // second outward and 4 seconds of spiralling.
        var fireDuration = duration / 5;
        transform.DOMove(center + rotation * Vector3.right * range, fireDuration);
        yield return new WaitForSeconds(fireDuration);
        var rotateDuration = duration - fireDuration;
        float currentRange = range;
        Quaternion currentRotation = rotation;
        float timer = 0;
        while (timer < rotateDuration)
        {
            // The radius shrinks linearly from range toward 1 over the spiral phase. The angular
            // speed ramps from 20% to 100% of rotateRate degrees per second.
            currentRange -= (range - 1) / rotateDuration * Time.deltaTime;
            currentRotation = Quaternion.Euler(0, 0, (0.2f + 0.8f * timer / rotateDuration) * rotateRate * Time.deltaTime) * currentRotation;
            transform.position = center + currentRotation * Vector3.right * currentRange;
            timer += Time.deltaTime;
            yield return 0;
        }
        gameObject.SetActive(false);
        NetworkServer.UnSpawn(gameObject);
    }
}
