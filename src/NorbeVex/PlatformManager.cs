using Rewired;

namespace NorbeVex
{
    /// <summary>
    /// Platform-specific controller facts.
    /// </summary>
    public class PlatformManager : IManager
    {
        public void Init()
        {
        }

        public void Release()
        {
        }

        public void Update()
        {
        }

        /// <summary>
        /// True for a single Joy-Con held sideways (left or right one alone), which has one stick
        /// and so aims and attacks differently.
        /// </summary>
        public bool IsJoyLeftOrRight(Controller controller)
        {
            if (controller == null || controller.type != ControllerType.Joystick || controller.name == null)
                return false;
            return controller.name.Contains("Joy-Con (L)") || controller.name.Contains("Joy-Con (R)");
        }
    }
}
