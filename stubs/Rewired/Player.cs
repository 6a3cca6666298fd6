// Stand-in for Rewired (Player): working replacement with a device stand-in; the host API
// (EngineHost.SetButton / SetAxis) sets each player's action values.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    /// <summary>
    /// The value of one action of one player. A value set between frames takes effect in the next
    /// frame; Down/Up and Prev show the change in that frame only.
    /// </summary>
    internal sealed class ActionState
    {
        private float cur, prev, next;
        private int changeFrame = int.MinValue;
        private bool pending;
        private int setFrame;
        internal Controller source;

        /// <summary>
        /// Action values reach a player only through this host call, never from a device as in
        /// Rewired. A new value waits for a later frame to read it. For a value set in frame 10,
        /// Resolve(10) keeps it pending and Resolve(11) makes it current, so GetButtonDown is true
        /// in frame 11 only. A second Set in frame 10 just replaces the waiting value.
        /// </summary>
        internal void Set(float v, Controller from)
        {
            next = v;
            if (!pending)
            {
                pending = true;
                setFrame = Time.frameCount;
            }
            if (v != 0f) source = from;
        }

        internal void Resolve(int frame)
        {
            if (!pending || frame <= setFrame) return;
            pending = false;
            if (next != cur)
            {
                prev = cur;
                cur = next;
                changeFrame = frame;
            }
        }

        internal float Value
        {
            get { Resolve(Time.frameCount); return cur; }
        }

        internal float Prev
        {
            get
            {
                int frame = Time.frameCount;
                Resolve(frame);
                return changeFrame == frame ? prev : cur;
            }
        }

        internal bool IsDown => Value != 0f && Prev == 0f;
        internal bool IsUp => Value == 0f && Prev != 0f;
    }

    public class Player
    {
        internal const int SystemPlayerId = 9999999;

        private readonly Dictionary<string, ActionState> actions = new Dictionary<string, ActionState>();
        internal Controller lastActiveController;

        public int id { get; }
        public string name { get; }
        public ControllerHelper controllers { get; }

        internal Player(int id, string name)
        {
            this.id = id;
            this.name = name;
            controllers = new ControllerHelper(this);
        }

        internal ActionState State(string actionName, bool create)
        {
            if (actionName == null) return null;
            if (!actions.TryGetValue(actionName, out var s) && create)
            {
                s = new ActionState();
                actions[actionName] = s;
            }
            return s;
        }

        internal void ResolveAll(int frame)
        {
            foreach (var s in actions.Values) s.Resolve(frame);
        }

        public bool GetButton(string actionName) => GetAxis(actionName) != 0f;
        public bool GetButtonDown(string actionName) => State(actionName, false)?.IsDown ?? false;
        public bool GetButtonUp(string actionName) => State(actionName, false)?.IsUp ?? false;

        public float GetAxis(string actionName) => State(actionName, false)?.Value ?? 0f;

        public float GetAxisPrev(string actionName) => State(actionName, false)?.Prev ?? 0f;

        public Vector2 GetAxis2D(string xAxisActionName, string yAxisActionName)
        {
            return new Vector2(GetAxis(xAxisActionName), GetAxis(yAxisActionName));
        }

        public Vector2 GetAxis2DPrev(string xAxisActionName, string yAxisActionName)
        {
            return new Vector2(GetAxisPrev(xAxisActionName), GetAxisPrev(yAxisActionName));
        }

        public bool GetAnyButtonDown()
        {
            foreach (var s in actions.Values)
            {
                if (s.IsDown) return true;
            }
            return false;
        }

        public bool GetAnyButtonUp()
        {
            foreach (var s in actions.Values)
            {
                if (s.IsUp) return true;
            }
            return false;
        }

        /// <summary>The controller that gives the action its present value; empty when it has none.</summary>
        public IList<InputActionSourceData> GetCurrentInputSources(string actionName)
        {
            var list = new List<InputActionSourceData>();
            var s = State(actionName, false);
            if (s != null && GetAxis(actionName) != 0f)
            {
                list.Add(new InputActionSourceData(s.source ?? ReInput.state.keyboard));
            }
            return list;
        }

        /// <summary>The controllers this player owns: keyboard and mouse as flags, joysticks as a list.</summary>
        public class ControllerHelper
        {
            private readonly Player player;
            internal readonly List<Joystick> joysticks = new List<Joystick>();

            public bool hasKeyboard { get; set; }
            public bool hasMouse { get; set; }
            public MapHelper maps { get; }

            internal ControllerHelper(Player player)
            {
                this.player = player;
                maps = new MapHelper();
            }

            public IList<Controller> Controllers
            {
                get
                {
                    var list = new List<Controller>();
                    if (hasKeyboard) list.Add(ReInput.state.keyboard);
                    if (hasMouse) list.Add(ReInput.state.mouse);
                    list.AddRange(joysticks);
                    return list;
                }
            }

            public void AddController(Controller controller, bool removeFromOtherPlayers)
            {
                if (controller == null) return;
                if (removeFromOtherPlayers)
                {
                    foreach (var p in ReInput.state.allPlayers)
                    {
                        if (p != player) p.controllers.RemoveController(controller);
                    }
                }
                switch (controller.type)
                {
                    case ControllerType.Keyboard: hasKeyboard = true; break;
                    case ControllerType.Mouse: hasMouse = true; break;
                    case ControllerType.Joystick:
                        if (!joysticks.Contains((Joystick)controller)) joysticks.Add((Joystick)controller);
                        break;
                }
            }

            public void RemoveController(Controller controller)
            {
                if (controller == null) return;
                switch (controller.type)
                {
                    case ControllerType.Keyboard: hasKeyboard = false; break;
                    case ControllerType.Mouse: hasMouse = false; break;
                    case ControllerType.Joystick: joysticks.Remove((Joystick)controller); break;
                }
            }

            /// <summary>The controller that last gave this player input; null before any input.</summary>
            public Controller GetLastActiveController() => player.lastActiveController;

            /// <summary>
            /// Controller maps are editor data of the absent Rewired input manager, so a player holds
            /// none and every lookup finds nothing.
            /// </summary>
            public class MapHelper
            {
                internal MapHelper() { }

                /// <summary>
                /// This stub always gives null, as players hold no maps. Rewired returns the first
                /// loaded map of that category for the controller.
                /// </summary>
                public ControllerMap GetFirstMapInCategory(Controller controller, string categoryName) => null;
            }
        }
    }
}
