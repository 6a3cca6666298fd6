// Stand-in for UnityEngine (engine core, script messages): plain stand-in that finds Awake, Update, ...
// by reflection on any Component (public or not, inherited; the most-derived declaration wins).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Looks up Unity message methods by reflection and caches the results per type. The search
    /// walks from the given type up to, but not including, Object. Calls go through Invoke, which
    /// logs any exception with Debug.LogException and returns null instead of letting it escape.
    /// </summary>
    internal sealed class MessageSet
    {
        public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnDisable, OnDestroy;
    }

    internal static class Messages
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static readonly Dictionary<Type, MessageSet> s_Sets = new Dictionary<Type, MessageSet>();
        static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> s_Named = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

        internal static MessageSet For(Type type)
        {
            MessageSet s;
            if (s_Sets.TryGetValue(type, out s)) return s;
            s = new MessageSet
            {
                Awake = FindNoArg(type, "Awake"),
                OnEnable = FindNoArg(type, "OnEnable"),
                Start = FindNoArg(type, "Start"),
                Update = FindNoArg(type, "Update"),
                LateUpdate = FindNoArg(type, "LateUpdate"),
                FixedUpdate = FindNoArg(type, "FixedUpdate"),
                OnDisable = FindNoArg(type, "OnDisable"),
                OnDestroy = FindNoArg(type, "OnDestroy"),
            };
            s_Sets[type] = s;
            return s;
        }

        // The most-derived parameterless method with the name (any visibility).
        static MethodInfo FindNoArg(Type type, string name)
        {
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(name, Flags, null, Type.EmptyTypes, null);
                if (m != null && !m.IsAbstract && !m.IsGenericMethodDefinition) return m;
            }
            return null;
        }

        // Methods with the name and at most one parameter, from the most-derived type that declares any.
        internal static MethodInfo[] Find(Type type, string name)
        {
            Dictionary<string, MethodInfo[]> byName;
            if (!s_Named.TryGetValue(type, out byName))
            {
                byName = new Dictionary<string, MethodInfo[]>();
                s_Named[type] = byName;
            }
            MethodInfo[] result;
            if (byName.TryGetValue(name, out result)) return result;
            result = new MethodInfo[0];
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                List<MethodInfo> found = new List<MethodInfo>();
                foreach (MethodInfo m in t.GetMethods(Flags))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition || m.IsAbstract) continue;
                    if (m.GetParameters().Length > 1) continue;
                    found.Add(m);
                }
                if (found.Count > 0) { result = found.ToArray(); break; }
            }
            byName[name] = result;
            return result;
        }

        // Invokes a message; exceptions are logged as Unity does and do not escape.
        internal static object Call(Component c, MethodInfo m)
        {
            if (m == null) return null;
            return Invoke(c, m, null);
        }

        internal static object CallObject(Object o, MethodInfo m)
        {
            if (m == null) return null;
            return Invoke(o, m, null);
        }

        static object Invoke(object target, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (ArgumentException e)
            {
                Debug.LogException(e);
            }
            return null;
        }

        // SendMessage-style call: the one-parameter form gets the value, else the no-parameter form runs.
        internal static void Send(Component c, string name, object value, bool hasValue)
        {
            MethodInfo[] ms = Find(c.GetType(), name);
            MethodInfo noArg = null, oneArg = null;
            foreach (MethodInfo m in ms)
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0) noArg = m;
                else if (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value)) oneArg = m;
            }
            // When no method with the name exists, nothing runs and nothing is logged, unlike
            // Unity's SendMessage, whose default RequireReceiver option logs an error.
            if (hasValue && oneArg != null) Invoke(c, oneArg, new[] { value });
            else if (noArg != null) Invoke(c, noArg, null);
            else if (oneArg != null) Invoke(c, oneArg, new[] { value });
        }
    }
}
