// Stand-in for Rewired.UI.ControlMapper (the remapping screen): plain stand-in holding the state
// the game sets; the screen builds no rows, as there are no controller maps.
using UnityEngine;

namespace Rewired.UI.ControlMapper
{
    public class ControlMapper : MonoBehaviour
    {
        public LanguageData language { get; set; }
    }

    /// <summary>Texts of the remapping screen for one language (an asset; its name is the language).</summary>
    public class LanguageData : ScriptableObject { }

    /// <summary>A button of the remapping screen.</summary>
    public class CustomButton : UnityEngine.UI.Button { }

    /// <summary>Identifies the binding a remapping field edits.</summary>
    public class InputFieldInfo : MonoBehaviour
    {
        public int actionId;
        public ControllerType controllerType;
        public int controllerId;
    }
}
