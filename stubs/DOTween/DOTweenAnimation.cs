// Stand-in for DOTween Pro (DG.Tweening.DOTweenAnimation): plain stand-in. The animation is set
// up in the inspector, which is absent, so the component animates nothing and keeps its state.
using UnityEngine;

namespace DG.Tweening
{
    public class DOTweenAnimation : MonoBehaviour
    {
        public float delay;
        public float duration = 1f;

        [System.NonSerialized] internal bool isPlaying;

        public void DOPlay()
        {
            isPlaying = true;
        }

        public void DOPause()
        {
            isPlaying = false;
        }

        public void DORestart(bool fromHere = false)
        {
            isPlaying = true;
        }

        public void DORewind()
        {
            isPlaying = false;
        }
    }
}
