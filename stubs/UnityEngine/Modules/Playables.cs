// Stand-in for UnityEngine.Playables: plain stand-in that runs the game headless.
// Playables are plain nodes holding a behaviour and input slots; no graph is ever evaluated, as
// there are no timeline assets. A PlayableDirector plays nothing: without an asset it lasts zero seconds.
using System;
using System.Collections.Generic;

namespace UnityEngine.Playables
{
    public interface IExposedPropertyTable
    {
    }

    // A reference to a scene object that a timeline asset cannot hold directly. With no scene
    // bindings, it resolves to its default value.
    [Serializable]
    public struct ExposedReference<T> where T : Object
    {
        public Object defaultValue;

        public T Resolve(IExposedPropertyTable resolver)
        {
            return defaultValue as T;
        }
    }

    public struct FrameData
    {
    }

    // No graph is built, and there are no scene bindings: it hands out no resolver.
    public struct PlayableGraph
    {
        public IExposedPropertyTable GetResolver()
        {
            return null;
        }
    }

    internal sealed class PlayableNode
    {
        internal readonly PlayableBehaviour behaviour;
        internal readonly List<Playable> inputs = new List<Playable>();
        internal readonly List<float> weights = new List<float>();

        internal PlayableNode(PlayableBehaviour behaviour, int inputCount)
        {
            this.behaviour = behaviour;
            for (int i = 0; i < inputCount; i++)
            {
                inputs.Add(Playable.Null);
                weights.Add(0f);
            }
        }
    }

    public struct PlayableHandle
    {
        internal PlayableNode m_Node;
    }

    public interface IPlayable
    {
        PlayableHandle GetHandle();
    }

    public struct Playable : IPlayable, IEquatable<Playable>
    {
        internal PlayableNode m_Node;

        internal Playable(PlayableNode node) { m_Node = node; }

        public static Playable Null
        {
            get { return new Playable(); }
        }

        /// <summary>
        /// The graph argument is ignored and the node belongs to no graph, whereas Unity creates
        /// the playable inside the given graph.
        /// </summary>
        public static Playable Create(PlayableGraph graph, int inputCount = 0)
        {
            return new Playable(new PlayableNode(null, inputCount));
        }

        public PlayableHandle GetHandle()
        {
            return new PlayableHandle { m_Node = m_Node };
        }

        public bool Equals(Playable other)
        {
            return m_Node == other.m_Node;
        }

        public override bool Equals(object obj)
        {
            return obj is Playable p && Equals(p);
        }

        public override int GetHashCode()
        {
            return m_Node != null ? m_Node.GetHashCode() : 0;
        }
    }

    public struct ScriptPlayable<T> : IPlayable where T : PlayableBehaviour, new()
    {
        private PlayableNode m_Node;

        private ScriptPlayable(PlayableNode node) { m_Node = node; }

        public static ScriptPlayable<T> Create(PlayableGraph graph, int inputCount = 0)
        {
            return new ScriptPlayable<T>(new PlayableNode(new T(), inputCount));
        }

        // The behaviour is a copy of the template, so each playable has its own.
        public static ScriptPlayable<T> Create(PlayableGraph graph, T template, int inputCount = 0)
        {
            T behaviour = template == null ? new T() : template is ICloneable c ? (T)c.Clone() : template;
            return new ScriptPlayable<T>(new PlayableNode(behaviour, inputCount));
        }

        public T GetBehaviour()
        {
            return m_Node != null ? m_Node.behaviour as T : null;
        }

        public PlayableHandle GetHandle()
        {
            return new PlayableHandle { m_Node = m_Node };
        }

        public static implicit operator Playable(ScriptPlayable<T> playable)
        {
            return new Playable(playable.m_Node);
        }

        public static explicit operator ScriptPlayable<T>(Playable playable)
        {
            if (playable.m_Node != null && !(playable.m_Node.behaviour is T))
                throw new InvalidCastException("Incompatible playable behaviour type: " + typeof(T).Name);
            return new ScriptPlayable<T>(playable.m_Node);
        }
    }

    public static class PlayableExtensions
    {
        private static PlayableNode Node<U>(U playable) where U : struct, IPlayable
        {
            return playable.GetHandle().m_Node;
        }

        public static int GetInputCount<U>(this U playable) where U : struct, IPlayable
        {
            var n = Node(playable);
            return n != null ? n.inputs.Count : 0;
        }

        public static Playable GetInput<U>(this U playable, int inputIndex) where U : struct, IPlayable
        {
            var n = Node(playable);
            return n != null && inputIndex >= 0 && inputIndex < n.inputs.Count ? n.inputs[inputIndex] : Playable.Null;
        }

        public static float GetInputWeight<U>(this U playable, int inputIndex) where U : struct, IPlayable
        {
            var n = Node(playable);
            return n != null && inputIndex >= 0 && inputIndex < n.weights.Count ? n.weights[inputIndex] : 0f;
        }
    }

    public abstract class PlayableBehaviour : ICloneable
    {
        public virtual void OnGraphStart(Playable playable) { }
        public virtual void OnGraphStop(Playable playable) { }
        public virtual void OnBehaviourPlay(Playable playable, FrameData info) { }
        public virtual void ProcessFrame(Playable playable, FrameData info, object playerData) { }

        public virtual object Clone()
        {
            return MemberwiseClone();
        }
    }

    public abstract class PlayableAsset : ScriptableObject
    {
        public abstract Playable CreatePlayable(PlayableGraph graph, GameObject owner);

        // There is no clip data: an asset lasts zero seconds.
        public virtual double duration
        {
            get { return 0.0; }
        }
    }

    public class PlayableDirector : Behaviour
    {
        [SerializeField] private PlayableAsset m_PlayableAsset;

        public PlayableAsset playableAsset
        {
            get { return m_PlayableAsset; }
            set { m_PlayableAsset = value; }
        }

        public double duration
        {
            get { return m_PlayableAsset != null ? m_PlayableAsset.duration : 0.0; }
        }

        /// <summary>
        /// Unity starts playing the asset, and the director's state and time change; this stub
        /// keeps no state or time, so neither Play nor Stop changes anything.
        /// </summary>
        public void Play()
        {
        }

        public void Stop()
        {
        }
    }
}
