// Stand-in for SpriteGlow: plain stand-in; the component keeps its settings and draws nothing.
using UnityEngine;

namespace SpriteGlow
{
    /// <summary>Outline glow around a sprite. Only its settings are kept.</summary>
    public class SpriteGlow : MonoBehaviour
    {
        [SerializeField]
        private float glowBrightness = 2f;

        public float GlowBrightness
        {
            get { return glowBrightness; }
            set { glowBrightness = value; }
        }
    }
}
