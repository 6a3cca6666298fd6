// Stand-in for UnityEngine.Resources: plain stand-in that loads data files as TextAssets, prefabs from
// "<path>.prefab.json", ScriptableObject assets from "<path>.asset.json" and makes blank placeholders
// for missing art, from the Resources folder next to the built game.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Maps a Resources path to files in a Resources folder beside the program. Prefabs are built
    /// from JSON into GameObject trees, and their field values are applied only after the whole
    /// tree exists, so "/" paths can point into it. Assets are objects described in JSON, and any
    /// other matching file, taken first in ordinal order, becomes a TextAsset. Results are cached
    /// per path and requested type until Reset marks them destroyed. When nothing matches a
    /// concrete, non-ScriptableObject Object type, Load returns a blank instance named after the
    /// path, unlike Unity, which returns null for a missing resource.
    /// </summary>
    public static class Resources
    {
        const string PrefabExt = ".prefab.json";
        const string AssetExt = ".asset.json";

        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
        static readonly Dictionary<string, GameObject> s_Prefabs = new Dictionary<string, GameObject>();
        static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>();
        static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

        internal static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null) return null;
            Type type = systemTypeInstance ?? typeof(Object);
            path = path.Replace('\\', '/').Trim().Trim('/');
            string key = path + "|" + type.FullName;
            Object cached;
            if (s_Cache.TryGetValue(key, out cached) && cached != null) return cached;
            Object result = LoadUncached(path, type);
            if (result != null) s_Cache[key] = result;
            return result;
        }

        static Object LoadUncached(string path, Type type)
        {
            string full = Path.Combine(Root, path);
            string dir = Path.GetDirectoryName(full);
            string name = Path.GetFileName(full);
            string prefab = full + PrefabExt;
            string asset = full + AssetExt;
            string data = null;
            if (Directory.Exists(dir))
            {
                List<string> files = new List<string>(Directory.GetFiles(dir, name + ".*"));
                if (File.Exists(full)) files.Add(full);
                files.Sort(StringComparer.Ordinal);
                foreach (string f in files)
                {
                    if (f.EndsWith(PrefabExt, StringComparison.Ordinal) || f.EndsWith(AssetExt, StringComparison.Ordinal)) continue;
                    if (f.EndsWith(".meta", StringComparison.Ordinal)) continue;
                    data = f;
                    break;
                }
            }

            bool wantsGo = type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
            if (wantsGo || type == typeof(Object))
            {
                if (File.Exists(prefab))
                {
                    GameObject go;
                    if (!s_Prefabs.TryGetValue(path, out go) || go == null)
                    {
                        go = LoadPrefab(path, prefab);
                        s_Prefabs[path] = go;
                    }
                    if (go == null) return null;
                    if (type == typeof(GameObject) || type == typeof(Object)) return go;
                    return go.GetComponent(type);
                }
                if (wantsGo) return null;
            }
            if (File.Exists(asset))
            {
                Object a;
                if (!s_Assets.TryGetValue(path, out a) || a == null)
                {
                    a = LoadAsset(path, asset);
                    s_Assets[path] = a;
                }
                if (a != null && type.IsInstanceOfType(a)) return a;
                if (a != null) return null;
            }
            if (type == typeof(TextAsset) || type == typeof(Object))
            {
                if (data == null) return null;
                return new TextAsset(File.ReadAllBytes(data), name);
            }
            if (type == typeof(ScriptableObject) || (typeof(ScriptableObject).IsAssignableFrom(type) && !SerialRules.IsStubType(type)))
                return null;
            if (type.IsAbstract || !typeof(Object).IsAssignableFrom(type)) return null;
            // Missing art: a blank placeholder named after the path.
            Object placeholder = (Object)Engine.CreateInstance(type);
            if (placeholder != null) placeholder.m_Name = path;
            return placeholder;
        }

        internal static void Reset()
        {
            foreach (GameObject go in s_Prefabs.Values) if ((object)go != null) DestroyAsset(go);
            foreach (Object o in s_Assets.Values) if ((object)o != null) o.m_Destroyed = true;
            foreach (Object o in s_Cache.Values) if ((object)o != null) o.m_Destroyed = true;
            s_Prefabs.Clear();
            s_Assets.Clear();
            s_Cache.Clear();
        }

        static void DestroyAsset(GameObject go)
        {
            foreach (Transform t in go.m_Transform.Snapshot(true))
            {
                foreach (Component c in t.m_GameObject.m_Components) c.m_Destroyed = true;
                t.m_GameObject.m_Destroyed = true;
            }
        }

        // ---- type lookup ----
        internal static Type FindType(string fullName)
        {
            Type t;
            if (s_Types.TryGetValue(fullName, out t)) return t;
            t = Type.GetType(fullName);
            if (t == null)
            {
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    t = a.GetType(fullName);
                    if (t != null) break;
                }
            }
            s_Types[fullName] = t;
            return t;
        }

        // ---- prefabs ----
        sealed class PendingFields
        {
            public object target;
            public JsonElement fields;
        }

        static GameObject LoadPrefab(string path, string file)
        {
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }))
                {
                    List<PendingFields> pending = new List<PendingFields>();
                    string defaultName = Path.GetFileName(path);
                    GameObject root = BuildObject(doc.RootElement, null, defaultName, pending);
                    foreach (PendingFields p in pending) SetFields(p.target, p.fields, root);
                    foreach (Transform t in root.m_Transform.Snapshot(true))
                    {
                        foreach (Component c in t.m_GameObject.m_Components)
                        {
                            SerialRules.Normalize(c);
                            SerialRules.AfterDeserialize(c);
                        }
                    }
                    return root;
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Resources: cannot load prefab '" + path + "': " + e.Message);
                return null;
            }
        }

        static GameObject BuildObject(JsonElement e, Transform parent, string defaultName, List<PendingFields> pending)
        {
            string name = defaultName;
            JsonElement v;
            if (e.TryGetProperty("name", out v) && v.ValueKind == JsonValueKind.String) name = v.GetString();
            bool rect = false;
            JsonElement comps;
            bool hasComps = e.TryGetProperty("components", out comps) && comps.ValueKind == JsonValueKind.Array;
            if (hasComps)
                foreach (JsonElement c in comps.EnumerateArray())
                    if (c.TryGetProperty("type", out v) && v.GetString() == "UnityEngine.RectTransform") rect = true;

            GameObject go = new GameObject(name, true, rect);
            Transform tr = go.m_Transform;
            if (parent != null)
            {
                tr.m_Parent = parent;
                parent.m_Children.Add(tr);
            }
            if (e.TryGetProperty("active", out v) && (v.ValueKind == JsonValueKind.False || v.ValueKind == JsonValueKind.True)) go.m_ActiveSelf = v.GetBoolean();
            if (e.TryGetProperty("tag", out v) && v.ValueKind == JsonValueKind.String) go.m_Tag = v.GetString();
            if (e.TryGetProperty("layer", out v)) go.m_Layer = ParseLayer(v);
            if (e.TryGetProperty("position", out v)) tr.m_LocalPosition = (Vector3)Convert(v, typeof(Vector3), null);

            if (hasComps)
            {
                foreach (JsonElement c in comps.EnumerateArray())
                {
                    if (!c.TryGetProperty("type", out v) || v.ValueKind != JsonValueKind.String) continue;
                    string typeName = v.GetString();
                    Type t = FindType(typeName);
                    if (t == null || !typeof(Component).IsAssignableFrom(t) || t.IsAbstract)
                    {
                        Debug.LogWarning("Resources: unknown component type '" + typeName + "' in prefab '" + name + "'");
                        continue;
                    }
                    Component comp;
                    if (typeof(Transform).IsAssignableFrom(t)) comp = go.m_Transform;
                    else
                    {
                        foreach (Type req in Engine.RequiredComponents(t))
                        {
                            if (go.GetComponent(req) != null) continue;
                            if (req == typeof(RectTransform)) Engine.MakeRectTransform(go);
                            else if (!typeof(Transform).IsAssignableFrom(req)) AttachNew(go, req);
                        }
                        comp = AttachNew(go, t);
                        if (comp == null) continue;
                    }
                    if (c.TryGetProperty("enabled", out v) && comp is Behaviour b && (v.ValueKind == JsonValueKind.False || v.ValueKind == JsonValueKind.True))
                        b.m_Enabled = v.GetBoolean();
                    if (c.TryGetProperty("fields", out v) && v.ValueKind == JsonValueKind.Object)
                        pending.Add(new PendingFields { target = comp, fields = v.Clone() });
                }
            }

            if (e.TryGetProperty("children", out v) && v.ValueKind == JsonValueKind.Array)
                foreach (JsonElement child in v.EnumerateArray()) BuildObject(child, tr, "GameObject", pending);
            return go;
        }

        static Component AttachNew(GameObject go, Type t)
        {
            Component comp = (Component)Engine.CreateInstance(t);
            if (comp != null) Engine.Attach(go, comp);
            return comp;
        }

        static int ParseLayer(JsonElement v)
        {
            if (v.ValueKind == JsonValueKind.Number) return v.GetInt32();
            if (v.ValueKind != JsonValueKind.String) return 0;
            int layer = LayerMask.NameToLayer(v.GetString());
            return layer < 0 ? 0 : layer;
        }

        // ---- ScriptableObject assets ----
        static Object LoadAsset(string path, string file)
        {
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }))
                {
                    JsonElement root = doc.RootElement;
                    JsonElement v;
                    if (!root.TryGetProperty("type", out v) || v.ValueKind != JsonValueKind.String) return null;
                    Type t = FindType(v.GetString());
                    if (t == null || !typeof(Object).IsAssignableFrom(t) || t.IsAbstract)
                    {
                        Debug.LogWarning("Resources: unknown asset type '" + v.GetString() + "' in '" + path + "'");
                        return null;
                    }
                    Object asset = (Object)Engine.CreateInstance(t);
                    if (asset == null) return null;
                    asset.m_Name = Path.GetFileName(path);
                    if (root.TryGetProperty("name", out v) && v.ValueKind == JsonValueKind.String) asset.m_Name = v.GetString();
                    if (root.TryGetProperty("fields", out v) && v.ValueKind == JsonValueKind.Object) SetFields(asset, v, null);
                    SerialRules.Normalize(asset);
                    SerialRules.AfterDeserialize(asset);
                    if (asset is ScriptableObject so) SerialRules.AwakeAsset(so);
                    return asset;
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Resources: cannot load asset '" + path + "': " + e.Message);
                return null;
            }
        }

        // ---- field values ----
        const BindingFlags MemberFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static void SetFields(object target, JsonElement fields, GameObject root)
        {
            foreach (JsonProperty p in fields.EnumerateObject())
            {
                try
                {
                    if (!SetMember(target, p.Name, p.Value, root))
                        Debug.LogWarning("Resources: no field '" + p.Name + "' on " + target.GetType().FullName);
                }
                catch (Exception e)
                {
                    Debug.LogWarning("Resources: cannot set '" + p.Name + "' on " + target.GetType().FullName + ": " + e.Message);
                }
            }
        }

        static bool SetMember(object target, string name, JsonElement value, GameObject root)
        {
            for (Type t = target.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, MemberFlags);
                if (f != null && !f.IsLiteral)
                {
                    f.SetValue(target, Convert(value, f.FieldType, root));
                    return true;
                }
            }
            for (Type t = target.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                PropertyInfo p = t.GetProperty(name, MemberFlags);
                if (p != null && p.CanWrite && p.GetIndexParameters().Length == 0)
                {
                    p.SetValue(target, Convert(value, p.PropertyType, root));
                    return true;
                }
            }
            return false;
        }

        static float F(JsonElement a, int i) { return a.GetArrayLength() > i ? a[i].GetSingle() : 0f; }

        internal static object Convert(JsonElement v, Type type, GameObject root)
        {
            Type under = Nullable.GetUnderlyingType(type);
            if (under != null)
            {
                if (v.ValueKind == JsonValueKind.Null) return null;
                type = under;
            }
            switch (v.ValueKind)
            {
                case JsonValueKind.Null:
                case JsonValueKind.Undefined:
                    return type.IsValueType ? Activator.CreateInstance(type) : null;
                case JsonValueKind.True:
                case JsonValueKind.False:
                    if (type == typeof(bool) || type == typeof(object)) return v.GetBoolean();
                    return System.Convert.ChangeType(v.GetBoolean() ? 1 : 0, type);
                case JsonValueKind.Number:
                    if (type.IsEnum) return Enum.ToObject(type, v.GetInt64());
                    if (type == typeof(object)) return v.GetDouble();
                    if (type.IsPrimitive || type == typeof(decimal))
                        return System.Convert.ChangeType(v.GetDouble(), type, System.Globalization.CultureInfo.InvariantCulture);
                    return Implicit(type, v.GetInt32(), v.GetSingle());
                case JsonValueKind.String:
                    return ConvertString(v.GetString(), type, root);
                case JsonValueKind.Array:
                    return ConvertArray(v, type, root);
                case JsonValueKind.Object:
                {
                    object o = type.IsValueType ? Activator.CreateInstance(type) : SerialRules.NewPlain(type);
                    if (o == null) return null;
                    foreach (JsonProperty p in v.EnumerateObject()) SetMember(o, p.Name, p.Value, root);
                    return o;
                }
            }
            return null;
        }

        static object Implicit(Type type, int i, float f)
        {
            foreach (MethodInfo m in type.GetMethods(BindingFlags.Public | BindingFlags.Static))
            {
                if ((m.Name != "op_Implicit" && m.Name != "op_Explicit") || m.ReturnType != type) continue;
                Type pt = m.GetParameters()[0].ParameterType;
                if (pt == typeof(int)) return m.Invoke(null, new object[] { i });
                if (pt == typeof(float)) return m.Invoke(null, new object[] { f });
            }
            throw new InvalidCastException("cannot make a " + type.Name + " from a number");
        }

        static object ConvertString(string s, Type type, GameObject root)
        {
            if (type == typeof(string) || type == typeof(object)) return s;
            if (type.IsEnum) return Enum.Parse(type, s, true);
            if (s.StartsWith("res:", StringComparison.Ordinal))
            {
                Object o = Load(s.Substring(4), typeof(Object).IsAssignableFrom(type) ? type : typeof(Object));
                return type.IsInstanceOfType(o) ? o : null;
            }
            if (s.StartsWith("/", StringComparison.Ordinal) && typeof(Object).IsAssignableFrom(type))
            {
                if (root == null) return null;
                Transform t = s == "/" ? root.m_Transform : root.m_Transform.Find(s.Substring(1));
                if (t == null) throw new ArgumentException("no object at '" + s + "'");
                if (type == typeof(GameObject) || type == typeof(Object)) return t.m_GameObject;
                if (type == typeof(Transform)) return t;
                return t.m_GameObject.GetComponent(type);
            }
            if (type == typeof(Color) && s.StartsWith("#", StringComparison.Ordinal))
            {
                string h = s.Substring(1);
                int n = System.Convert.ToInt32(h, 16);
                if (h.Length == 6) return new Color(((n >> 16) & 255) / 255f, ((n >> 8) & 255) / 255f, (n & 255) / 255f, 1f);
                return new Color(((n >> 24) & 255) / 255f, ((n >> 16) & 255) / 255f, ((n >> 8) & 255) / 255f, (n & 255) / 255f);
            }
            if (type.IsPrimitive) return System.Convert.ChangeType(s, type, System.Globalization.CultureInfo.InvariantCulture);
            foreach (MethodInfo m in type.GetMethods(BindingFlags.Public | BindingFlags.Static))
                if (m.Name == "op_Implicit" && m.ReturnType == type && m.GetParameters()[0].ParameterType == typeof(string))
                    return m.Invoke(null, new object[] { s });
            throw new InvalidCastException("cannot make a " + type.Name + " from \"" + s + "\"");
        }

        static object ConvertArray(JsonElement v, Type type, GameObject root)
        {
            if (type == typeof(Vector2)) return new Vector2(F(v, 0), F(v, 1));
            if (type == typeof(Vector3)) return new Vector3(F(v, 0), F(v, 1), F(v, 2));
            if (type == typeof(Vector4)) return new Vector4(F(v, 0), F(v, 1), F(v, 2), F(v, 3));
            if (type == typeof(Vector2Int)) return new Vector2Int((int)F(v, 0), (int)F(v, 1));
            if (type == typeof(Vector3Int)) return new Vector3Int((int)F(v, 0), (int)F(v, 1), (int)F(v, 2));
            if (type == typeof(Color)) return new Color(F(v, 0), F(v, 1), F(v, 2), v.GetArrayLength() > 3 ? F(v, 3) : 1f);
            if (type == typeof(Color32)) return new Color32((byte)F(v, 0), (byte)F(v, 1), (byte)F(v, 2), v.GetArrayLength() > 3 ? (byte)F(v, 3) : (byte)255);
            if (type == typeof(Quaternion))
                return v.GetArrayLength() >= 4 ? new Quaternion(F(v, 0), F(v, 1), F(v, 2), F(v, 3)) : Quaternion.Euler(F(v, 0), F(v, 1), F(v, 2));
            if (type == typeof(Rect)) return new Rect(F(v, 0), F(v, 1), F(v, 2), F(v, 3));
            if (type == typeof(Bounds)) return new Bounds(new Vector3(F(v, 0), F(v, 1), F(v, 2)), new Vector3(F(v, 3), F(v, 4), F(v, 5)));
            if (type.IsArray)
            {
                Type et = type.GetElementType();
                Array a = Array.CreateInstance(et, v.GetArrayLength());
                int i = 0;
                foreach (JsonElement e in v.EnumerateArray()) a.SetValue(Convert(e, et, root), i++);
                return a;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type et = type.GetGenericArguments()[0];
                System.Collections.IList list = (System.Collections.IList)Activator.CreateInstance(type);
                foreach (JsonElement e in v.EnumerateArray()) list.Add(Convert(e, et, root));
                return list;
            }
            throw new InvalidCastException("cannot make a " + type.Name + " from an array");
        }
    }
}
