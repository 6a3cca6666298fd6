// Stand-in for UnityEngine (engine core, asset types: ScriptableObject, TextAsset, AnimationCurve,
// ISerializationCallbackReceiver): plain stand-in that keeps the data the game reads.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Holds asset data the game reads; CreateInstance builds a ScriptableObject, fills its empty
    /// fields and then calls its Awake and OnEnable.
    /// </summary>
    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Engine.CreateInstance(type);
            if (so == null) return null;
            SerialRules.Normalize(so);
            SerialRules.AwakeAsset(so);
            return so;
        }

        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }
    }

    public class TextAsset : Object
    {
        [NonSerialized] internal byte[] m_Bytes = new byte[0];

        public TextAsset() : this("") { }

        public TextAsset(string text)
        {
            m_Bytes = Encoding.UTF8.GetBytes(text ?? "");
        }

        internal TextAsset(byte[] bytes, string name)
        {
            m_Bytes = bytes;
            m_Name = name;
        }

        public string text
        {
            get
            {
                byte[] b = m_Bytes;
                int start = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(b, start, b.Length - start);
            }
        }

        public byte[] bytes { get { return (byte[])m_Bytes.Clone(); } }

        public override string ToString() { return text; }
    }

    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }

    /// <summary>
    /// Unity's Keyframe also carries in and out tangents and weights and has a (time, value)
    /// constructor; this one keeps only the two fields.
    /// </summary>
    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
    }

    // Keys are joined by straight lines (Unity eases them by their tangents); outside the keys the
    // end values hold, and a curve with no keys is 0.
    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys = new Keyframe[0];

        public AnimationCurve() { }

        public float Evaluate(float time)
        {
            if (keys == null || keys.Length == 0) return 0f;
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
            {
                if (time <= keys[i].time)
                {
                    Keyframe a = keys[i - 1], b = keys[i];
                    float span = b.time - a.time;
                    return span <= 0f ? b.value : a.value + (b.value - a.value) * (time - a.time) / span;
                }
            }
            return keys[keys.Length - 1].value;
        }
    }
}
