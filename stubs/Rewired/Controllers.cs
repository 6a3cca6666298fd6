// Stand-in for Rewired (controllers, maps, templates): working replacement with a device stand-in.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public enum ControllerType
    {
        Keyboard = 0,
        Mouse = 1,
        Joystick = 2
    }

    /// <summary>One input device. The stand-in has exactly one keyboard, one mouse and one joystick.</summary>
    public class Controller
    {
        public int id { get; }
        public string name { get; }
        public ControllerType type { get; }

        internal Controller(int id, string name, ControllerType type)
        {
            this.id = id;
            this.name = name;
            this.type = type;
        }
    }

    public class Keyboard : Controller
    {
        internal Keyboard() : base(0, "Keyboard", ControllerType.Keyboard) { }
    }

    public class Mouse : Controller
    {
        internal Mouse() : base(0, "Mouse", ControllerType.Mouse) { }
    }

    public class Joystick : Controller
    {
        // Motor levels as last set; kept as state, nothing shakes.
        internal readonly float[] motorLevels = new float[2];

        internal Joystick(int id) : base(id, "Joystick", ControllerType.Joystick) { }

        public void SetVibration(int motorIndex, float motorLevel)
        {
            if (motorIndex < 0 || motorIndex >= motorLevels.Length) return;
            motorLevels[motorIndex] = Mathf.Clamp01(motorLevel);
        }

        /// <summary>The duration is not timed: there is no motor to stop.</summary>
        public void SetVibration(int motorIndex, float motorLevel, float duration)
        {
            SetVibration(motorIndex, motorLevel);
        }
    }

    /// <summary>
    /// A binding set of one controller in one category. Maps are editor data of the Rewired input
    /// manager, which is absent, so players hold none; the type exists for the callers.
    /// </summary>
    public class ControllerMap
    {
        private readonly List<ActionElementMap> elementMaps = new List<ActionElementMap>();

        public IEnumerable<ActionElementMap> ElementMapsWithAction(string actionName)
        {
            foreach (var aem in elementMaps)
            {
                if (aem.actionName == actionName) yield return aem;
            }
        }
    }

    public class ActionElementMap
    {
        public string actionName { get; }
        public int elementIdentifierId { get; }
        public string elementIdentifierName { get; }

        internal ActionElementMap(string actionName, int elementIdentifierId, string elementIdentifierName)
        {
            this.actionName = actionName;
            this.elementIdentifierId = elementIdentifierId;
            this.elementIdentifierName = elementIdentifierName;
        }
    }

    /// <summary>Where the value of an action came from.</summary>
    public struct InputActionSourceData
    {
        public Controller controller { get; }

        internal InputActionSourceData(Controller controller)
        {
            this.controller = controller;
        }
    }

    public interface IControllerTemplateAxis { }

    public interface IControllerTemplate { }
}
