// Stand-in for Behavior Designer (runtime components and shared variables): plain stand-in. A
// BehaviorTree keeps its variables and its enabled/paused state; tree assets are
// content, so it runs no tree of its own.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
    public abstract class SharedVariable
    {
        public string Name { get; set; }
        public abstract object GetValue();
        public abstract void SetValue(object value);
    }

    public abstract class SharedVariable<T> : SharedVariable
    {
        protected T mValue;

        public T Value
        {
            get { return mValue; }
            set { mValue = value; }
        }

        public override object GetValue() { return mValue; }

        public override void SetValue(object value)
        {
            if (value == null) mValue = default(T);
            else if (value is T t) mValue = t;
            else mValue = (T)Convert.ChangeType(value, typeof(T));
        }

        public override string ToString() { return mValue == null ? "(null)" : mValue.ToString(); }
    }

    public class SharedFloat : SharedVariable<float>
    {
        public static implicit operator SharedFloat(float value) { return new SharedFloat { mValue = value }; }
    }

    public class SharedInt : SharedVariable<int>
    {
        public static implicit operator SharedInt(int value) { return new SharedInt { mValue = value }; }
    }

    public class SharedBool : SharedVariable<bool>
    {
        public static implicit operator SharedBool(bool value) { return new SharedBool { mValue = value }; }
    }

    public class SharedTransform : SharedVariable<Transform>
    {
        public static implicit operator SharedTransform(Transform value) { return new SharedTransform { mValue = value }; }
    }

    public class SharedGameObject : SharedVariable<GameObject>
    {
        public static implicit operator SharedGameObject(GameObject value) { return new SharedGameObject { mValue = value }; }
    }

    /// <summary>Holds a variable of any other type created by SetVariableValue.</summary>
    internal class SharedObjectValue : SharedVariable<object>
    {
    }

    public abstract class Behavior : MonoBehaviour
    {
        [NonSerialized] private readonly Dictionary<string, SharedVariable> variables = new Dictionary<string, SharedVariable>();
        [NonSerialized] private Dictionary<string, object> resetValues;
        [NonSerialized] private bool running;
        [NonSerialized] private bool paused;

        /// <summary>
        /// Resumes a paused behavior, or starts a stopped one; a start restores the values kept by
        /// SaveResetValues.
        /// </summary>
        public void EnableBehavior()
        {
            if (paused)
            {
                paused = false;
                return;
            }
            if (running) return;
            if (resetValues != null)
            {
                foreach (var pair in resetValues)
                {
                    if (variables.TryGetValue(pair.Key, out var variable)) variable.SetValue(pair.Value);
                }
            }
            running = true;
        }

        public void DisableBehavior()
        {
            DisableBehavior(false);
        }

        /// <summary>Stops the behavior, or only pauses it (EnableBehavior resumes).</summary>
        public void DisableBehavior(bool pause)
        {
            if (!running) return;
            if (pause)
            {
                paused = true;
                return;
            }
            running = false;
            paused = false;
        }

        /// <summary>Null when no variable has that name.</summary>
        public SharedVariable GetVariable(string name)
        {
            if (name == null) return null;
            variables.TryGetValue(name, out var variable);
            return variable;
        }

        /// <summary>Sets the variable's value; a variable of the value's type is made on first use.</summary>
        public void SetVariableValue(string name, object value)
        {
            if (name == null) throw new ArgumentNullException(nameof(name));
            if (variables.TryGetValue(name, out var variable))
            {
                variable.SetValue(value is SharedVariable shared ? shared.GetValue() : value);
                return;
            }
            if (value is SharedVariable given) variable = given;
            else if (value is bool b) variable = (SharedBool)b;
            else if (value is int i) variable = (SharedInt)i;
            else if (value is float f) variable = (SharedFloat)f;
            else if (value is GameObject go) variable = (SharedGameObject)go;
            else if (value is Transform t) variable = (SharedTransform)t;
            else
            {
                variable = new SharedObjectValue();
                variable.SetValue(value);
            }
            variable.Name = name;
            variables.Add(name, variable);
        }

        /// <summary>Keeps the current variable values, restored when the behavior starts again.</summary>
        public void SaveResetValues()
        {
            resetValues = new Dictionary<string, object>();
            foreach (var pair in variables) resetValues[pair.Key] = pair.Value.GetValue();
        }

        /// <summary>An event goes to the tree's tasks; no tree runs, so nothing receives it.</summary>
        public void SendEvent(string name)
        {
        }

        void OnEnable()
        {
            EnableBehavior();
        }

        void OnDisable()
        {
            DisableBehavior();
        }
    }

    public class BehaviorTree : Behavior
    {
    }
}
