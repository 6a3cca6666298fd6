// Stand-in for Rewired (host side of the device stand-in): sets the actions of Rewired players.
using Rewired;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        /// <summary>
        /// Presses or releases an action of a Rewired player (0..3, or ReInput.players.SystemPlayer.id), as
        /// the given device would. The change takes effect in the next frame, which sees it as
        /// GetButtonDown / GetButtonUp. A pressed device becomes the player's last active controller.
        /// </summary>
        public static void SetButton(int playerId, string action, bool down, ControllerType device = ControllerType.Keyboard)
        {
            ReInput.SetValue(playerId, action, down ? 1f : 0f, device);
        }

        /// <summary>Sets an axis action of a Rewired player (-1..1); takes effect in the next frame.</summary>
        public static void SetAxis(int playerId, string action, float value, ControllerType device = ControllerType.Keyboard)
        {
            ReInput.SetValue(playerId, action, Mathf.Clamp(value, -1f, 1f), device);
        }
    }
}
