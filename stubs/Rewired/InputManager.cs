// Stand-in for Rewired (InputManager component, Rewired.Data.UserDataStore): working replacement
// with a device stand-in.
using UnityEngine;

namespace Rewired
{
    /// <summary>
    /// The component of the game's `InputManager` prefab. While it exists ReInput is ready; the
    /// game keeps it with DontDestroyOnLoad.
    /// </summary>
    public class InputManager : MonoBehaviour
    {
        void Awake()
        {
            if (ReInput.state.manager == null) ReInput.state.manager = this;
        }

        void OnDestroy()
        {
            if (ReInput.state.manager == this) ReInput.state.manager = null;
        }
    }
}

namespace Rewired.Data
{
    /// <summary>
    /// Saves user remappings. The stand-in has no remappable maps, so there is nothing to write.
    /// </summary>
    public class UserDataStore : MonoBehaviour
    {
        public virtual void Save() { }
    }
}
