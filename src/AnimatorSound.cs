/*
 * Plays a random clip with random volume and pitch when an animation event passes a tag that
 * matches a configured entry. PlaySound uses the first entry whose tag matches. It then sends the
 * clip to the shared SFXManager as a UI sound, a 2D sound or a positional sound, with that order
 * of precedence.
 */
using UnityEngine;

public class AnimatorSound : MonoBehaviour
{
    public bool is2DSound;
    public bool isUISound;
    public AnimatorEventSound[] sounds;

    public void PlaySound(string tag)
    {
        int index = 0;
        AudioClip clip = null;

        for (int i = 0; i < sounds.Length; i++)
        {
            if (tag != sounds[i].tag)
            {
                continue;
            }

            index = i;
            AudioClip[] audioClips = sounds[i].sounds;

            if (audioClips.Length == 0)
            {
                break;
            }
            clip = audioClips[Random.Range(0, audioClips.Length)];
            break;
        }

        // A tag with no match and a matched entry with an empty clip array both leave clip null,
        // so nothing plays.
        if (clip == null)
        {
            return;
        }

        float volume = Random.Range(sounds[index].minVolume, sounds[index].maxVolume);
        float pitch = Random.Range(sounds[index].minPitch, sounds[index].maxPitch);

        // isUISound wins when both flags are set. Only the positional call passes the entry's
        // isLowPriority.
        if (isUISound)
        {
            SFXManager.SharedInstance.PlayUISound(clip, volume, pitch);
            return;
        }

        if (is2DSound)
        {
            SFXManager.SharedInstance.PlaySound2D(clip, volume, pitch);
            return;
        }

        SFXManager.SharedInstance.PlaySound(clip, volume, pitch, transform.position, sounds[index].isLowPriority);
    }
}

[System.Serializable]
public class AnimatorEventSound
{
    public string tag;
    public bool isLowPriority;
    public AudioClip[] sounds;
    public float minVolume = 0.8f;
    public float maxVolume = 1f;
    public float minPitch = 0.8f;
    public float maxPitch = 1.2f;
}
