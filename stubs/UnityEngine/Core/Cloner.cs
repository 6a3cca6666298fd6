// Stand-in for UnityEngine (engine core, serialization rules and Instantiate): plain stand-in that
// deep-clones objects the way Unity's serializer copies them, remapping references inside the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class SerialRules
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        internal static readonly Assembly StubAssembly = typeof(Object).Assembly;

        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        internal static bool IsStubType(Type t) { return t.Assembly == StubAssembly; }

        // The fields Unity would serialize on this type (game classes), or all the state fields of a
        // stand-in class (everything but delegates and [NonSerialized]).
        internal static FieldInfo[] CopiedFields(Type type)
        {
            FieldInfo[] r;
            lock (s_Fields)
            {
                if (s_Fields.TryGetValue(type, out r)) return r;
            }
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Flags))
                {
                    if (f.IsLiteral || (f.Attributes & FieldAttributes.NotSerialized) != 0) continue;
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (IsStubType(t))
                    {
                        list.Add(f);
                        continue;
                    }
                    if (f.IsInitOnly) continue;
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (!IsSerializableType(f.FieldType, 0)) continue;
                    list.Add(f);
                }
            }
            r = list.ToArray();
            lock (s_Fields) s_Fields[type] = r;
            return r;
        }

        internal static bool IsSerializableType(Type t, int depth)
        {
            if (depth > 1) return false;
            // Every enum and decimal counts as serializable here, so a clone keeps them; Unity's
            // serializer skips decimal and enums wider than 32 bits.
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType(), depth + 1);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0], depth + 1);
            if (t.IsInterface || t.IsAbstract || t.IsPointer || typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.IsGenericTypeDefinition || t == typeof(object)) return false;
            if (IsStubType(t)) return t.IsValueType || (t.Attributes & TypeAttributes.Serializable) != 0;
            if (t.IsGenericType && t.Namespace != null && t.Namespace.StartsWith("System")) return false;
            return (t.Attributes & TypeAttributes.Serializable) != 0;
        }

        static bool IsPlainSerializableClass(Type t)
        {
            return !t.IsValueType && !t.IsArray && !t.IsAbstract && !t.IsInterface && t != typeof(string)
                && !typeof(Object).IsAssignableFrom(t) && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                && IsSerializableType(t, 0);
        }

        // Unity's serializer never leaves serialized strings, arrays, lists and plain serializable
        // classes null; a game object built from data gets the same.
        internal static void Normalize(object target)
        {
            Normalize(target, 0);
        }

        static void Normalize(object target, int depth)
        {
            if (target == null || depth > 7) return;
            Type type = target.GetType();
            if (IsStubType(type) && !(target is MonoBehaviour) && !(target is ScriptableObject)) return;
            foreach (FieldInfo f in CopiedFields(type))
            {
                if (IsStubType(f.DeclaringType)) continue;
                Type ft = f.FieldType;
                object v = f.GetValue(target);
                if (v == null)
                {
                    if (ft == typeof(string)) f.SetValue(target, "");
                    else if (ft.IsArray) f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(target, Activator.CreateInstance(ft));
                    else if (IsPlainSerializableClass(ft))
                    {
                        object inst = NewPlain(ft);
                        if (inst != null) { f.SetValue(target, inst); Normalize(inst, depth + 1); }
                    }
                }
                else if (IsPlainSerializableClass(ft) && !IsStubType(ft)) Normalize(v, depth + 1);
            }
        }

        internal static object NewPlain(Type t)
        {
            try
            {
                return Activator.CreateInstance(t, true);
            }
            catch (MissingMethodException)
            {
                return RuntimeHelpers.GetUninitializedObject(t);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        internal static void AfterDeserialize(object o)
        {
            if (o is ISerializationCallbackReceiver r)
            {
                try { r.OnAfterDeserialize(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        // ScriptableObjects get Awake and OnEnable when they are created or loaded.
        internal static void AwakeAsset(ScriptableObject so)
        {
            MessageSet m = Messages.For(so.GetType());
            Messages.CallObject(so, m.Awake);
            Messages.CallObject(so, m.OnEnable);
        }
    }

    internal sealed class RefComparer : IEqualityComparer<object>
    {
        public static readonly RefComparer Instance = new RefComparer();
        public new bool Equals(object x, object y) { return ReferenceEquals(x, y); }
        public int GetHashCode(object obj) { return RuntimeHelpers.GetHashCode(obj); }
    }

    internal static class Cloner
    {
        internal static Object Instantiate(Object original, Transform parent, bool hasPose, Vector3 pos, Quaternion rot)
        {
            if ((object)parent != null && parent.m_Destroyed) parent = null;

            GameObject srcGo = original as GameObject;
            if ((object)srcGo == null && original is Component comp) srcGo = comp.m_GameObject;
            if ((object)srcGo == null)
            {
                Object copy = CloneAsset(original);
                copy.m_Name = original.name + "(Clone)";
                return copy;
            }

            // Unity calls OnBeforeSerialize on the source's components before copying them; here
            // their fields are read without that call, and only the copies get OnAfterDeserialize.
            Dictionary<object, object> map = new Dictionary<object, object>(RefComparer.Instance);
            GameObject root = CloneTree(srcGo, map);
            CopyAllFields(map);

            Transform st = srcGo.m_Transform, rt = root.m_Transform;
            root.m_Name = srcGo.name + "(Clone)";
            if ((object)parent != null)
            {
                rt.m_Parent = parent;
                parent.m_Children.Add(rt);
                Engine.SetSceneHandle(root, parent.m_GameObject.m_SceneHandle);
                if (parent.m_GameObject.m_IsAsset) MarkAsset(root);
                if (hasPose)
                {
                    rt.position = pos;
                    rt.rotation = rot;
                }
            }
            else
            {
                rt.m_LocalPosition = hasPose ? pos : st.position;
                rt.m_LocalRotation = hasPose ? rot : st.rotation;
            }

            foreach (KeyValuePair<object, object> kv in map)
            {
                if (kv.Value is Component c)
                {
                    SerialRules.Normalize(c);
                    SerialRules.AfterDeserialize(c);
                }
            }
            if (root.IsLive && root.activeInHierarchy) Engine.Activate(root);

            if (original is Component oc)
            {
                object mapped;
                return map.TryGetValue(oc, out mapped) ? (Object)mapped : null;
            }
            return root;
        }

        static void MarkAsset(GameObject root)
        {
            foreach (Transform t in root.m_Transform.Snapshot(true)) t.m_GameObject.m_IsAsset = true;
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            GameObject dst = new GameObject(src.name, false, src.m_Transform is RectTransform);
            dst.m_ActiveSelf = src.m_ActiveSelf;
            dst.m_Tag = src.m_Tag;
            dst.m_Layer = src.m_Layer;
            map[src] = dst;
            map[src.m_Transform] = dst.m_Transform;
            foreach (Component sc in src.m_Components)
            {
                if (sc is Transform || sc.m_Destroyed) continue;
                Component dc = (Component)Engine.CreateInstance(sc.GetType());
                if (dc == null) continue;
                if (sc is Behaviour sb) ((Behaviour)dc).m_Enabled = sb.m_Enabled;
                Engine.Attach(dst, dc);
                map[sc] = dc;
            }
            foreach (Transform child in src.m_Transform.m_Children)
            {
                if (child.m_Destroyed) continue;
                GameObject dc = CloneTree(child.m_GameObject, map);
                dc.m_Transform.m_Parent = dst.m_Transform;
                dst.m_Transform.m_Children.Add(dc.m_Transform);
            }
            return dst;
        }

        static void CopyAllFields(Dictionary<object, object> map)
        {
            List<KeyValuePair<object, object>> pairs = new List<KeyValuePair<object, object>>(map);
            foreach (KeyValuePair<object, object> kv in pairs)
                if (kv.Key is Component) CopyFields(kv.Key, kv.Value, map);
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in SerialRules.CopiedFields(src.GetType()))
            {
                object v = f.GetValue(src);
                f.SetValue(dst, Copy(v, map, SerialRules.IsStubType(f.DeclaringType)));
            }
        }

        static object Copy(object v, Dictionary<object, object> map, bool stub)
        {
            if (v == null) return null;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is decimal) return v;
            if (v is Object uo)
            {
                object mapped;
                return map.TryGetValue(uo, out mapped) ? mapped : v;
            }
            if (v is Delegate || v is Type || v is MemberInfo) return v;
            object done;
            // A plain object reached twice maps to one copy, so shared references and cycles
            // survive the clone; Unity's serializer, without SerializeReference, gives each field
            // its own copy.
            if (!t.IsValueType && map.TryGetValue(v, out done)) return done;
            if (t.IsValueType)
            {
                if (!HasReferences(t)) return v;
                object box = RuntimeHelpers.GetUninitializedObject(t);
                CopyFieldsRaw(v, box, map, stub || SerialRules.IsStubType(t));
                return box;
            }
            if (t.IsArray)
            {
                Array a = (Array)v;
                if (a.Rank != 1) return a.Clone();
                Array na = Array.CreateInstance(t.GetElementType(), a.Length);
                map[v] = na;
                for (int i = 0; i < a.Length; i++) na.SetValue(Copy(a.GetValue(i), map, stub), i);
                return na;
            }
            if (t.IsGenericType)
            {
                Type g = t.GetGenericTypeDefinition();
                if (g == typeof(List<>))
                {
                    IList nl = (IList)Activator.CreateInstance(t);
                    map[v] = nl;
                    foreach (object o in (IList)v) nl.Add(Copy(o, map, stub));
                    return nl;
                }
                if (g == typeof(Dictionary<,>))
                {
                    IDictionary nd = (IDictionary)Activator.CreateInstance(t);
                    map[v] = nd;
                    foreach (DictionaryEntry e in (IDictionary)v) nd[Copy(e.Key, map, stub)] = Copy(e.Value, map, stub);
                    return nd;
                }
            }
            bool stubClass = SerialRules.IsStubType(t);
            if ((t.Attributes & TypeAttributes.Serializable) != 0 || stubClass)
            {
                object n = SerialRules.NewPlain(t);
                if (n == null) return v;
                map[v] = n;
                if (stubClass) CopyFieldsRaw(v, n, map, true);
                else CopyFields(v, n, map);
                return n;
            }
            return v;
        }

        static void CopyFieldsRaw(object src, object dst, Dictionary<object, object> map, bool stub)
        {
            if (!stub)
            {
                foreach (FieldInfo f in SerialRules.CopiedFields(src.GetType()))
                    f.SetValue(dst, Copy(f.GetValue(src), map, false));
                // Fields Unity does not serialize keep their plain value copy.
                return;
            }
            for (Type t = src.GetType(); t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((f.Attributes & FieldAttributes.NotSerialized) != 0 || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    f.SetValue(dst, Copy(f.GetValue(src), map, true));
                }
            }
        }

        static readonly Dictionary<Type, bool> s_HasRefs = new Dictionary<Type, bool>();

        static bool HasReferences(Type t)
        {
            bool r;
            if (s_HasRefs.TryGetValue(t, out r)) return r;
            s_HasRefs[t] = false;
            r = false;
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                Type ft = f.FieldType;
                if (ft.IsPrimitive || ft.IsEnum) continue;
                if (ft.IsValueType) { if (HasReferences(ft)) { r = true; break; } continue; }
                r = true;
                break;
            }
            s_HasRefs[t] = r;
            return r;
        }

        // Copy of a non-GameObject object (ScriptableObject, material-like assets): a new instance with
        // the serialized fields copied; references to other objects are kept.
        static Object CloneAsset(Object original)
        {
            Object copy = (Object)Engine.CreateInstance(original.GetType());
            if (copy == null) return null;
            Dictionary<object, object> map = new Dictionary<object, object>(RefComparer.Instance);
            map[original] = copy;
            CopyFields(original, copy, map);
            SerialRules.Normalize(copy);
            SerialRules.AfterDeserialize(copy);
            if (copy is ScriptableObject so) SerialRules.AwakeAsset(so);
            return copy;
        }
    }
}
