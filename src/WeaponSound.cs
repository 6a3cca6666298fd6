/*
 * Picks a clip for a weapon action category or an animator event tag from tables set in the
 * inspector, draws volume and pitch from that entry's ranges, and plays it through SFXManager, in
 * 2D or at this object's position.
 */
using UnityEngine;

public class WeaponSound : MonoBehaviour
{
    public bool is2DSound;
    public GunActionSound[] sounds;
    public AnimatorEventSound[] animatorSounds;

    /// <summary>
    /// Returns true only when a clip was found and played. Only the first entry with a matching
    /// category is used; if its clip array is empty, the search stops there, so later entries for
    /// the same category are never tried.
    /// </summary>
    public bool PlayWeaponSound(RangedWeapon.ActionCategory category)
    {
        AudioClip clip = null;
        float volume = 1;
        float pitch = 1;
        bool isLowPriority = false;

        for (int i = 0; i < sounds.Length; i++)
        {
            if (category == sounds[i].category )
            {
                var clips = sounds[i].sounds;
                if (clips.Length == 0)
                {
                    break;
                }
                clip = clips[UnityEngine.Random.Range(0, clips.Length)];
                volume = UnityEngine.Random.Range(sounds[i].minVolume, sounds[i].maxVolume);
                pitch = UnityEngine.Random.Range(sounds[i].minPitch, sounds[i].maxPitch);
                isLowPriority = sounds[i].isLowPriority;
                break;
            }
        }

        // Also reached when no entry matches, since clip then stays null.
        if (clip == null)
        {             
            return false;
        }

        if (is2DSound)
        {
            SFXManager.SharedInstance.PlaySound2D(clip, volume, pitch);
        }
        else
        {
            SFXManager.SharedInstance.PlaySound(clip, volume, pitch, transform.position, isLowPriority);
        }      
        return true;
    }

    /// <summary>
    /// Looks up an animator event tag the same way PlayWeaponSound looks up a category, but returns
    /// nothing.
    /// </summary>
    public void PlaySound(string tag)
    {
        var idx = 0;
        AudioClip clip = null;
        for (int i = 0; i < animatorSounds.Length; i++)
        {
            if (tag == animatorSounds[i].tag)
            {
                idx = i;
                var clips = animatorSounds[i].sounds;
                if (clips.Length == 0)
                {
                    break;
                }
                clip = clips[UnityEngine.Random.Range(0, clips.Length)];
                break;
            }
        }

        // idx starts at 0, but a missing tag leaves clip null and returns here, so entry 0 is
        // never used by default.
        if (clip == null)
        {
            return;
        }

        var volume = UnityEngine.Random.Range(animatorSounds[idx].minVolume, animatorSounds[idx].maxVolume);
        var pitch = UnityEngine.Random.Range(animatorSounds[idx].minPitch, animatorSounds[idx].maxPitch);
        

        if (is2DSound)
        {
            SFXManager.SharedInstance.PlaySound2D(clip, volume, pitch);
        }
        else
        {
            SFXManager.SharedInstance.PlaySound(clip, volume, pitch, transform.position, animatorSounds[idx].isLowPriority);
        }      
    }
}

/// <summary>
/// Inspector entry that maps a weapon action category to its candidate clips, its volume and pitch
/// ranges, and the choice between the normal and low-priority 3D pools.
/// </summary>
[System.Serializable]
public class GunActionSound
{
    public RangedWeapon.ActionCategory category;
    public bool isLowPriority;
    public AudioClip[] sounds;
    public float minVolume = 0.8f;
    public float maxVolume = 1f;

    public float minPitch = 0.8f;
    public float maxPitch = 1.2f;
}
