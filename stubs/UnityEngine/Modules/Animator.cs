// Stand-in for UnityEngine (Animator): plain stand-in that runs the game headless.
// Keeps the parameters and the name of the state last played; there is no controller or clip
// data, so no transitions happen and every clip lasts zero seconds.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimatorControllerParameter
    {
        public string name { get; set; }
    }

    public class AnimationClip : Object
    {
        public AnimationClip() { }

        internal AnimationClip(string clipName) { name = clipName; }

        // No clip data: every clip lasts zero seconds.
        public float length
        {
            get { return 0f; }
        }
    }

    public struct AnimatorStateInfo
    {
        private readonly string m_Name;

        internal AnimatorStateInfo(string stateName) { m_Name = stateName; }

        // True for the short name of the state last played, or "Base Layer.<name>".
        public bool IsName(string name)
        {
            if (m_Name == null || name == null) return false;
            return name == m_Name || name == "Base Layer." + m_Name;
        }

        public int shortNameHash
        {
            get { return m_Name == null ? 0 : Animator.StringToHash(m_Name); }
        }
    }

    public struct AnimatorClipInfo
    {
        private readonly AnimationClip m_Clip;

        internal AnimatorClipInfo(AnimationClip clip) { m_Clip = clip; }

        public AnimationClip clip
        {
            get { return m_Clip; }
        }
    }

    public class Animator : Behaviour
    {
        [SerializeField] private float m_Speed = 1f;
        [System.NonSerialized] private string m_State;
        [System.NonSerialized] private readonly Dictionary<string, int> m_Ints = new Dictionary<string, int>();
        [System.NonSerialized] private readonly Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
        [System.NonSerialized] private readonly List<AnimatorControllerParameter> m_Parameters = new List<AnimatorControllerParameter>();

        // Unity's hash of a name: CRC-32 of its UTF-8 bytes.
        public static int StringToHash(string name)
        {
            return unchecked((int)ModuleCrc32.Of(name));
        }

        public float speed
        {
            get { return m_Speed; }
            set { m_Speed = value; }
        }

        // The parameters the code has set so far (there is no controller asset to list them).
        public AnimatorControllerParameter[] parameters
        {
            get { return m_Parameters.ToArray(); }
        }

        public void SetBool(string name, bool value)
        {
            Declare(name);
            m_Bools[name] = value;
        }

        public bool GetBool(string name)
        {
            bool v;
            return m_Bools.TryGetValue(name, out v) && v;
        }

        public void SetInteger(string name, int value)
        {
            Declare(name);
            m_Ints[name] = value;
        }

        public int GetInteger(string name)
        {
            int v;
            return m_Ints.TryGetValue(name, out v) ? v : 0;
        }

        // No transition ever consumes a trigger: it only names a parameter.
        public void SetTrigger(string name)
        {
            Declare(name);
        }

        public void ResetTrigger(string name)
        {
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            m_State = stateName;
        }

        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1,
            float normalizedTimeOffset = float.NegativeInfinity, float normalizedTransitionTime = 0f)
        {
            m_State = stateName;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(m_State);
        }

        // One zero-length clip named after the current state.
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            return new[] { new AnimatorClipInfo(new AnimationClip(m_State ?? "")) };
        }

        private void Declare(string name)
        {
            foreach (var p in m_Parameters)
                if (p.name == name) return;
            m_Parameters.Add(new AnimatorControllerParameter { name = name });
        }
    }
}
