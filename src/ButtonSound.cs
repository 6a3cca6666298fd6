/*
 * Plays the assigned highlight or click clip through the shared SFXManager UI sound call, passing
 * 1 for both numeric arguments.
 */
using NorbeVex;
using UnityEngine;

public class ButtonSound : MonoBehaviour
{
    public AudioClip highlightedSound;
    public AudioClip clickSound;
    
    public void PlayHighlightedSound()
    {
        SFXManager.SharedInstance.PlayUISound(highlightedSound, 1f, 1f);
    }

    public void PlayClickSound()
    {
        SFXManager.SharedInstance.PlayUISound(clickSound, 1f, 1f);
    }
}
