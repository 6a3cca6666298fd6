/*
 * On each enable, resets the sibling AudioSource's pitch to beginPitch and tweens it to endPitch
 * over duration seconds, first killing any earlier tween.
 */
using UnityEngine;
using DG.Tweening;

public class AudioPitchUp : MonoBehaviour
{
    public float beginPitch = 1;
    public float endPitch = 2;
    public float duration = 2.0f;

    Tweener tweener;

    void OnEnable()
    {
        var audio = GetComponent<AudioSource>();
        audio.pitch = beginPitch;

        if(tweener != null)
        {
            tweener.Kill();
        }

        tweener = audio.DOPitch(endPitch, duration);
    }
}
