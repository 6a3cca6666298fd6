/*
 * Maps Spine animation events to sounds by event name, and also plays separate hurt and death
 * sounds, all with random volume and pitch. When isAutoLoad is set, Start subscribes
 * HandleEventSound to the SkeletonAnimation state's events; otherwise nothing here subscribes it.
 * Every path ends in the shared SFXManager, as a 2D sound when is2DSound is set, or otherwise at
 * the creature's position with the entry's low-priority flag.
 */
using Spine.Unity;
using UnityEngine;

public class CreatureSound : MonoBehaviour
{
    public bool isAutoLoad;
    public bool is2DSound;
    public SpineEventSound[] spineSounds;
    public CreatureEventSound hurtSound;
    public CreatureEventSound deadSound;

    private void Start()
    {
        if (isAutoLoad)
        {
            // Needs a SkeletonAnimation on the same object whenever isAutoLoad is set.
            GetComponent<SkeletonAnimation>().state.Event += HandleEventSound;
        }
    }

    /// <summary>
    /// Compares e.Data.Name with each eventName and uses only the first match. An unmatched event,
    /// or a match whose clip array is empty, plays nothing.
    /// </summary>
    public void HandleEventSound(Spine.TrackEntry trackEntry, Spine.Event e)
    {
        int index = 0;
        AudioClip clip = null;

        for (int i = 0; i < spineSounds.Length; i++)
        {
            if (e.Data.Name != spineSounds[i].eventName)
            {
                continue;
            }

            index = i;
            AudioClip[] audioClips = spineSounds[i].sounds;

            if (audioClips.Length == 0)
            {
                break;
            }
            clip = audioClips[Random.Range(0, audioClips.Length)];
            break;
        }

        if (clip == null)
        {
            return;
        }

        float volume = Random.Range(spineSounds[index].minVolume, spineSounds[index].maxVolume);
        float pitch = Random.Range(spineSounds[index].minPitch, spineSounds[index].maxPitch);
        if (is2DSound)
        {
            SFXManager.SharedInstance.PlaySound2D(clip, volume, pitch);
            return;
        }

        SFXManager.SharedInstance.PlaySound(clip, volume, pitch, transform.position, spineSounds[index].isLowPriority);
    }
    /// <summary>
    /// The empty-array guard sits in these public wrappers because PlaySound indexes the array
    /// directly. With no clips, Random.Range(0, 0) returns 0, and sounds[0] would throw.
    /// </summary>
    public void PlayHurtSound()
    {
        if (hurtSound.sounds.Length == 0)
        {
            return;
        }
        PlaySound(hurtSound);
    }

    public void PlayDeadSound()
    {
        if (deadSound.sounds.Length == 0)
        {
            return;
        }
        PlaySound(deadSound);
    }

    /// <summary>
    /// The integer Random.Range excludes its upper bound, so a three-clip array yields index 0, 1
    /// or 2.
    /// </summary>
    private void PlaySound(CreatureEventSound eventSound)
    {
        AudioClip clip = eventSound.sounds[Random.Range(0, eventSound.sounds.Length)];
        float volume = Random.Range(eventSound.minVolume, eventSound.maxVolume);
        float pitch = Random.Range(eventSound.minPitch, eventSound.maxPitch);
        if (is2DSound)
        {
            SFXManager.SharedInstance.PlaySound2D(clip, volume, pitch);
            return;
        }

        SFXManager.SharedInstance.PlaySound(clip, volume, pitch, transform.position, eventSound.isLowPriority);
    }


}

[System.Serializable]
public class SpineEventSound
{
    [SpineEvent] public string eventName;
    public bool isLowPriority;
    public AudioClip[] sounds;
    public float minVolume = 0.8f;
    public float maxVolume = 1f;
    public float minPitch = 0.8f;
    public float maxPitch = 1.2f;
}

[System.Serializable]
public class CreatureEventSound
{
    public bool isLowPriority;
    public AudioClip[] sounds;
    public float minVolume = 0.8f;
    public float maxVolume = 1f;
    public float minPitch = 0.8f;
    public float maxPitch = 1.2f;
}
