/*
 * When this component starts, asks BGMManager to play clip as 3D background music at pos.
 */
using UnityEngine;

public class TimelinePlayBGM3D : MonoBehaviour
{
    public AudioClip clip;
    public Vector3 pos;

    private void Start()
    {
        BGMManager.SharedInstance.PlayBGM3D(clip, pos);
    }
}
