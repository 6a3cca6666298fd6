// Stand-in for Cinemachine: plain stand-in; virtual cameras, their noise and target groups hold
// the state the game sets; nothing moves a camera or renders.
using System;
using UnityEngine;

namespace Cinemachine
{
    [Serializable]
    public struct LensSettings
    {
        public float OrthographicSize;
    }

    public class CinemachineVirtualCamera : MonoBehaviour
    {
        public LensSettings m_Lens = new LensSettings { OrthographicSize = 10f };

        /// <summary>The pipeline component of type T on this camera's object or below it; null if none.</summary>
        public T GetCinemachineComponent<T>() where T : CinemachineComponentBase
        {
            return GetComponentInChildren<T>();
        }
    }

    /// <summary>A stage of a virtual camera's pipeline.</summary>
    public abstract class CinemachineComponentBase : MonoBehaviour { }

    /// <summary>Camera noise (the game's shake): gains only.</summary>
    public class CinemachineBasicMultiChannelPerlin : CinemachineComponentBase
    {
        public float m_AmplitudeGain = 1f;
        public float m_FrequencyGain = 1f;
    }

    /// <summary>A weighted set of transforms a camera frames.</summary>
    public class CinemachineTargetGroup : MonoBehaviour
    {
        [Serializable]
        public struct Target
        {
            public Transform target;
            public float weight;
            public float radius;
        }

        public Target[] m_Targets = new Target[0];

        /// <summary>Adds a member; a transform already in the group is not added twice.</summary>
        public void AddMember(Transform t, float weight, float radius)
        {
            if (t == null || FindMember(t) >= 0) return;
            var targets = new Target[m_Targets.Length + 1];
            Array.Copy(m_Targets, targets, m_Targets.Length);
            targets[m_Targets.Length] = new Target { target = t, weight = weight, radius = radius };
            m_Targets = targets;
        }

        public void RemoveMember(Transform t)
        {
            int index = FindMember(t);
            if (index < 0) return;
            var targets = new Target[m_Targets.Length - 1];
            Array.Copy(m_Targets, 0, targets, 0, index);
            Array.Copy(m_Targets, index + 1, targets, index, m_Targets.Length - index - 1);
            m_Targets = targets;
        }

        /// <summary>The index of the member with this transform, or -1.</summary>
        public int FindMember(Transform t)
        {
            for (int i = 0; i < m_Targets.Length; i++)
            {
                if (m_Targets[i].target == t) return i;
            }
            return -1;
        }
    }
}
