// Stand-in for Rewired.ComponentControls (on-screen touch controls): plain stand-in holding state;
// there are no touches headless.
using UnityEngine;

namespace Rewired.ComponentControls
{
    public class TouchController : MonoBehaviour { }

    public class TouchButton : MonoBehaviour { }

    public class TouchJoystick : MonoBehaviour
    {
        [System.NonSerialized] private Vector2 rawValue;

        public void SetRawValue(Vector2 value)
        {
            rawValue = value;
        }
    }
}
