/*
 * Plays one randomly chosen clip from sounds with random volume and pitch through SFXManager,
 * either in 2D or as a 3D sound at this object's position, optionally after a random delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SoundMod : MonoBehaviour
{
    public bool is2DSound;
    public bool isLowPriority;

    public AudioClip[] sounds;
    public float minVolume = 0.8f;
    public float maxVolume = 1f;

    public float minPitch = 0.8f;
    public float maxPitch = 1.2f;

    public float minDelay;
    public float maxDelay;

    /// <summary>
    /// A coroutine cannot run on an inactive or disabled component, so in that case the sound plays
    /// at once and the delay is skipped.
    /// </summary>
    public void Play()
    {        
        if (isActiveAndEnabled)
        {
            StartCoroutine(Coroutine());
        }
        else
        {
            SoundPlay();
        }           
    }

    IEnumerator Coroutine()
    {
        // With both delays at 0, the defaults, it plays in the same frame; otherwise it waits for
        // a time drawn between minDelay and maxDelay.
        if (minDelay > 0 || maxDelay > 0)
        {
            yield return new WaitForSeconds(Random.Range(minDelay, maxDelay));
        }

        SoundPlay();
    }

    private void SoundPlay()
    {
        var volume = Random.Range(minVolume, maxVolume);
        var pitch = Random.Range(minPitch, maxPitch);

        // An empty sounds array plays nothing; the integer Random.Range excludes its upper bound,
        // so the index picked is always between 0 and Length - 1.
        if (sounds.Length > 0)
        {
            var clip = sounds[Random.Range(0, sounds.Length)];
            if (is2DSound)
            {
                SFXManager.SharedInstance.PlaySound2D(clip, volume, pitch);
            }
            else
            {
                SFXManager.SharedInstance.PlaySound(clip, volume, pitch, transform.position, isLowPriority);
            }
        }
    }
}
