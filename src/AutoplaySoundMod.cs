/*
 * When the object is enabled, waits one frame plus a random delay in [minDelay, maxDelay]. It then
 * plays one random clip with random volume and pitch, either as a 2D sound or at the object's
 * position.
 */
using Mirror;
using UnityEngine;

public class AutoplaySoundMod : MonoBehaviour
{
    public bool is2DSound;

    public bool isLowPriority;

    public AudioClip[] sounds;

    public float minDelay;

    public float maxDelay;

    public float minVolume = 0.8f;

    public float maxVolume = 1f;

    public float minPitch = 0.8f;

    public float maxPitch = 1.2f;

    private void OnEnable()
    {
        // A new run starts on each enable, so enabling the object again schedules one more
        // playback.
        StartCoroutine(Coroutine());
    }

    private System.Collections.IEnumerator Coroutine()
    {
        yield return 0;
        float delay = Random.Range(minDelay,maxDelay);
        yield return new WaitForSeconds(delay);

        float volume = Random.Range(minVolume, maxVolume);
        float pitch = Random.Range(minPitch, maxPitch);

        // The empty check comes after the delay, so an empty array still waits before doing
        // nothing.
        if (sounds.Length == 0)
        {
            yield break;
        }

        AudioClip clip = sounds[Random.Range(0, sounds.Length)];

        if (is2DSound)
        {
            SFXManager.SharedInstance.PlaySound2D(clip, volume, pitch);
            yield break;
        }

        SFXManager.SharedInstance.PlaySound(clip, volume, pitch, transform.position, isLowPriority);
    }
}
