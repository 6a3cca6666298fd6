/*
 * Component holding a scene's BGM clip and an auto-stop flag.
 */
using UnityEngine;
using NorbeVex.Sound;

namespace NorbeVex
{
    public class SoundControl : MonoBehaviour
    {
        [Header("读取场景后自动停止BGM")]
        public bool autoStopBGM;
        public AudioClip bgmClip;
    }
}
