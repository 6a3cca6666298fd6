/*
 * Starts playing the assigned AudioSource once, when this component starts.
 */
using UnityEngine;

public class TimelineSoundControl : MonoBehaviour
{
    public AudioSource source;

    private void Start()
    {
        source.Play();
    }
}
