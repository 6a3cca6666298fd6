// Stand-in for Behavior Designer (runtime task classes): plain stand-in. Tasks get their base
// classes, owner access and coroutines; no tree runs them (tree assets are content).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
    public enum TaskStatus
    {
        Inactive,
        Failure,
        Success,
        Running
    }

    public abstract class Task
    {
        [NonSerialized] private Dictionary<string, List<Coroutine>> namedCoroutines;

        /// <summary>The behavior (tree component) this task belongs to.</summary>
        public Behavior Owner { get; set; }

        protected GameObject gameObject { get { return Owner != null ? Owner.gameObject : null; } }
        protected Transform transform { get { return Owner != null ? Owner.transform : null; } }

        protected T GetComponent<T>()
        {
            return Owner.GetComponent<T>();
        }

        /// <summary>Runs the routine on the owner.</summary>
        protected Coroutine StartCoroutine(IEnumerator routine)
        {
            return Owner.StartCoroutine(routine);
        }

        /// <summary>Runs this task's own parameterless IEnumerator method of that name on the owner.</summary>
        protected Coroutine StartCoroutine(string methodName)
        {
            var method = FindRoutine(methodName);
            if (method == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started: no such method on " + GetType().Name);
                return null;
            }
            var coroutine = Owner.StartCoroutine((IEnumerator)method.Invoke(this, null));
            if (namedCoroutines == null) namedCoroutines = new Dictionary<string, List<Coroutine>>();
            if (!namedCoroutines.TryGetValue(methodName, out var list))
            {
                list = new List<Coroutine>();
                namedCoroutines.Add(methodName, list);
            }
            list.Add(coroutine);
            return coroutine;
        }

        /// <summary>Stops every coroutine this task started by that method name.</summary>
        protected void StopCoroutine(string methodName)
        {
            if (namedCoroutines == null || !namedCoroutines.TryGetValue(methodName, out var list)) return;
            namedCoroutines.Remove(methodName);
            if (Owner == null) return;
            foreach (var coroutine in list)
            {
                if (coroutine != null) Owner.StopCoroutine(coroutine);
            }
        }

        private MethodInfo FindRoutine(string methodName)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var type = GetType(); type != null; type = type.BaseType)
            {
                foreach (var method in type.GetMethods(flags))
                {
                    if (method.Name == methodName && method.GetParameters().Length == 0 && typeof(IEnumerator).IsAssignableFrom(method.ReturnType))
                        return method;
                }
            }
            return null;
        }

        /// <summary>
        /// Behavior Designer's running tree calls OnAwake once, then OnStart when the task begins,
        /// OnUpdate on each tick while it returns Running, and OnEnd when it finishes; nothing in
        /// this stub calls any of these hooks, OnCollisionEnter2D included.
        /// </summary>
        public virtual void OnAwake() { }
        public virtual void OnStart() { }
        public virtual TaskStatus OnUpdate() { return TaskStatus.Success; }
        public virtual void OnEnd() { }
        public virtual void OnCollisionEnter2D(Collision2D collision) { }
    }

    public abstract class Action : Task
    {
    }

    public abstract class Conditional : Task
    {
    }

    public abstract class ParentTask : Task
    {
        public virtual int MaxChildren() { return int.MaxValue; }
        public virtual bool CanExecute() { return true; }
        public virtual void OnChildExecuted(TaskStatus childStatus) { }
        public virtual TaskStatus Decorate(TaskStatus status) { return status; }
    }

    public abstract class Decorator : ParentTask
    {
        public override int MaxChildren() { return 1; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class TaskCategoryAttribute : Attribute
    {
        public TaskCategoryAttribute(string category) { Category = category; }
        public string Category { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class TaskDescriptionAttribute : Attribute
    {
        public TaskDescriptionAttribute(string description) { Description = description; }
        public string Description { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class TaskIconAttribute : Attribute
    {
        public TaskIconAttribute(string iconPath) { IconPath = iconPath; }
        public string IconPath { get; }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip) { Tooltip = tooltip; }
        public string Tooltip { get; }
    }
}

// Namespaces of Behavior Designer's stock tasks that the game's tasks only import.
namespace BehaviorDesigner.Runtime.Tasks.Unity.Math
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace BehaviorDesigner.Runtime.Tasks.Unity.UnityCharacterController
{
    internal static class NamespacePlaceholder
    {
    }
}
