// Stand-in for Rewired (ReInput): working replacement with a device stand-in: one keyboard, one
// mouse, one joystick, players 0..3 and the system player.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    /// <summary>All of the input stand-in's state; replaced as a whole on EngineHost.Reset.</summary>
    internal sealed class InputState
    {
        /// <summary>
        /// Fixed at four players here, whereas Rewired takes its players from the input manager's
        /// editor data, so the count there can differ.
        /// </summary>
        internal const int PlayerCount = 4;

        internal readonly Keyboard keyboard = new Keyboard();
        internal readonly Mouse mouse = new Mouse();
        internal readonly Joystick joystick = new Joystick(0);
        internal readonly Player systemPlayer = new Player(Player.SystemPlayerId, "System");
        internal readonly List<Player> players = new List<Player>();
        internal readonly List<Player> allPlayers = new List<Player>();
        /// <summary>
        /// A fixed list of one keyboard, one mouse and one joystick; Rewired instead lists the
        /// devices it detects, and its joysticks come and go as they connect or disconnect.
        /// </summary>
        internal readonly List<Controller> controllers = new List<Controller>();
        internal Controller lastActiveController;
        internal InputManager manager;

        internal InputState()
        {
            controllers.Add(keyboard);
            controllers.Add(mouse);
            controllers.Add(joystick);
            allPlayers.Add(systemPlayer);
            for (int i = 0; i < PlayerCount; i++)
            {
                var p = new Player(i, "Player" + i);
                players.Add(p);
                allPlayers.Add(p);
            }
            // Every device starts with player 0.
            players[0].controllers.hasKeyboard = true;
            players[0].controllers.hasMouse = true;
            players[0].controllers.joysticks.Add(joystick);
        }

        internal Player Find(int playerId)
        {
            foreach (var p in allPlayers)
            {
                if (p.id == playerId) return p;
            }
            return null;
        }

        internal Controller Device(ControllerType type)
        {
            switch (type)
            {
                case ControllerType.Mouse: return mouse;
                case ControllerType.Joystick: return joystick;
                default: return keyboard;
            }
        }
    }

    public static class ReInput
    {
        internal static InputState state = new InputState();
        private static readonly PlayerHelper playerHelper = new PlayerHelper();
        private static readonly ControllerHelper controllerHelper = new ControllerHelper();

        static ReInput()
        {
            // Edges set between frames are fixed to the frame that follows, even if nothing reads them.
            EngineHost.AfterUpdate += () =>
            {
                int frame = Time.frameCount;
                foreach (var p in state.allPlayers) p.ResolveAll(frame);
            };
            EngineHost.AfterReset += () => state = new InputState();
        }

        /// <summary>True once an InputManager component has woken and while it exists.</summary>
        public static bool isReady => state.manager != null;

        public static PlayerHelper players => playerHelper;
        public static ControllerHelper controllers => controllerHelper;

        /// <summary>The UserDataStore component on the InputManager's object, if it has one.</summary>
        public static Rewired.Data.UserDataStore userDataStore =>
            state.manager != null ? state.manager.GetComponent<Rewired.Data.UserDataStore>() : null;

        internal static void SetValue(int playerId, string actionName, float value, ControllerType device)
        {
            var player = state.Find(playerId);
            if (player == null) throw new System.ArgumentException("No Rewired player with id " + playerId, nameof(playerId));
            var controller = state.Device(device);
            player.State(actionName, true).Set(value, controller);
            if (value != 0f)
            {
                // The last active controller changes here only when an action is set to a non-zero
                // value through this call, not from device input as in Rewired.
                player.lastActiveController = controller;
                state.lastActiveController = controller;
            }
        }

        public class PlayerHelper
        {
            internal PlayerHelper() { }

            /// <summary>Players 0..3, or the system player by its id; null for any other id.</summary>
            public Player GetPlayer(int playerId) => state.Find(playerId);

            /// <summary>The system player first, then players 0..3.</summary>
            public IList<Player> AllPlayers => state.allPlayers.AsReadOnly();

            /// <summary>Players 0..3, without the system player.</summary>
            public IList<Player> Players => state.players.AsReadOnly();

            public Player SystemPlayer => state.systemPlayer;
        }

        public class ControllerHelper
        {
            internal ControllerHelper() { }

            public IList<Controller> Controllers => state.controllers.AsReadOnly();

            public Controller GetLastActiveController() => state.lastActiveController;

            public bool GetAnyButtonDown()
            {
                foreach (var p in state.allPlayers)
                {
                    if (p.GetAnyButtonDown()) return true;
                }
                return false;
            }

            public Controller GetController(ControllerType controllerType, int controllerId)
            {
                foreach (var c in state.controllers)
                {
                    if (c.type == controllerType && c.id == controllerId) return c;
                }
                return null;
            }

            public Controller[] GetControllers(ControllerType controllerType)
            {
                return state.controllers.FindAll(c => c.type == controllerType).ToArray();
            }
        }
    }
}
