// Stand-in for UnityEngine.U2D (SpriteAtlas): plain stand-in that runs the game headless.
// An atlas hands out a blank placeholder sprite for any name (the art is missing).
using System.Collections.Generic;

namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
        private readonly Dictionary<string, Sprite> m_Sprites = new Dictionary<string, Sprite>();

        // Blank placeholder (Resources).
        internal SpriteAtlas() { }

        public Sprite GetSprite(string name)
        {
            name = name ?? "";
            Sprite s;
            if (!m_Sprites.TryGetValue(name, out s))
            {
                s = new Sprite(name);
                m_Sprites[name] = s;
            }
            return s;
        }
    }
}
