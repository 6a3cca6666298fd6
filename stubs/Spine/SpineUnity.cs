// Stand-in for Spine (spine-unity components): plain stand-in. The components keep a skeleton and an
// AnimationState and tick the state every frame; nothing is drawn and the skeleton art is absent.
using System;
using UnityEngine;

namespace Spine.Unity
{
    /// <summary>
    /// The skeleton and animation state are built lazily on first property access rather than in
    /// Awake as in spine-unity, and Update only advances the state by Time.deltaTime times
    /// timeScale without posing the skeleton or drawing a mesh.
    /// </summary>
    public interface IHasSkeletonDataAsset
    {
        SkeletonDataAsset SkeletonDataAsset { get; }
    }

    /// <summary>Skeleton art asset; a blank placeholder whose data finds any animation.</summary>
    public class SkeletonDataAsset : ScriptableObject
    {
        [NonSerialized] private SkeletonData skeletonData;

        public SkeletonData GetSkeletonData(bool quiet)
        {
            // In spine-unity this reads the asset's skeleton file and gives null, logging an error
            // unless quiet, when it cannot; this stub always returns blank data named after the
            // asset and ignores quiet.
            if (skeletonData == null) skeletonData = new SkeletonData(name);
            return skeletonData;
        }
    }

    public class SkeletonRenderer : MonoBehaviour, IHasSkeletonDataAsset
    {
        [Serializable]
        public class SpriteMaskInteractionMaterials
        {
            public Material[] materialsMaskDisabled = new Material[0];
        }

        public SkeletonDataAsset skeletonDataAsset;

        // Per instance: a copy made by Instantiate gets its own.
        [NonSerialized] public SpriteMaskInteractionMaterials maskMaterials = new SpriteMaskInteractionMaterials();

        [NonSerialized] private Skeleton skeletonInstance;
        [NonSerialized] protected bool valid;

        public SkeletonDataAsset SkeletonDataAsset { get { return skeletonDataAsset; } }

        /// <summary>Built on first use (as Awake would), from skeletonDataAsset or blank data.</summary>
        public Skeleton skeleton
        {
            get
            {
                Initialize(false);
                return skeletonInstance;
            }
        }

        public Skeleton Skeleton { get { return skeleton; } }

        /// <summary>Rebuilds the skeleton (and the state) when overwrite is set or none exists yet.</summary>
        public virtual void Initialize(bool overwrite)
        {
            if (valid && !overwrite) return;
            ClearState();
            var data = skeletonDataAsset != null ? skeletonDataAsset.GetSkeletonData(false) : new SkeletonData(name);
            skeletonInstance = new Skeleton(data);
            valid = true;
        }

        protected virtual void ClearState() { }
    }

    public class SkeletonAnimation : SkeletonRenderer
    {
        public float timeScale = 1;
        /// <summary>The animation the inspector sets to play on track 0 from the start.</summary>
        [SerializeField] protected string _animationName;
        public bool loop;

        public string AnimationName { get { return _animationName; } set { _animationName = value; } }

        [NonSerialized] private Spine.AnimationState stateInstance;

        public Spine.AnimationState state
        {
            get
            {
                Initialize(false);
                return stateInstance;
            }
        }

        public Spine.AnimationState AnimationState { get { return state; } }

        public override void Initialize(bool overwrite)
        {
            if (valid && !overwrite) return;
            base.Initialize(overwrite);
            stateInstance = new Spine.AnimationState(new AnimationStateData(skeleton.Data));
            if (!string.IsNullOrEmpty(_animationName)) stateInstance.SetAnimation(0, _animationName, loop);
        }

        /// <summary>The old state's tracks end before a new state replaces it.</summary>
        protected override void ClearState()
        {
            if (stateInstance != null) stateInstance.ClearTracks();
        }

        void Update()
        {
            if (stateInstance == null) return;
            stateInstance.Update(Time.deltaTime * timeScale);
        }
    }

    public class SkeletonGraphic : UnityEngine.UI.MaskableGraphic, IHasSkeletonDataAsset
    {
        public SkeletonDataAsset skeletonDataAsset;
        public float timeScale = 1;

        [NonSerialized] private Skeleton skeletonInstance;
        [NonSerialized] private Spine.AnimationState stateInstance;

        public SkeletonDataAsset SkeletonDataAsset { get { return skeletonDataAsset; } }

        public Skeleton Skeleton
        {
            get
            {
                Initialize(false);
                return skeletonInstance;
            }
        }

        public SkeletonData SkeletonData { get { return Skeleton.Data; } }

        public Spine.AnimationState AnimationState
        {
            get
            {
                Initialize(false);
                return stateInstance;
            }
        }

        public void Initialize(bool overwrite)
        {
            if (skeletonInstance != null && !overwrite) return;
            if (stateInstance != null) stateInstance.ClearTracks();
            var data = skeletonDataAsset != null ? skeletonDataAsset.GetSkeletonData(false) : new SkeletonData(name);
            skeletonInstance = new Skeleton(data);
            stateInstance = new Spine.AnimationState(new AnimationStateData(data));
        }

        void Update()
        {
            if (stateInstance == null) return;
            stateInstance.Update(Time.deltaTime * timeScale);
        }
    }

    public class SkeletonUtilityBone : MonoBehaviour
    {
        public enum Mode
        {
            Follow,
            Override
        }

        public Mode mode;
    }

    public class BoneFollower : MonoBehaviour
    {
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public class SpineAnimation : PropertyAttribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public class SpineSkin : PropertyAttribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public class SpineEvent : PropertyAttribute
    {
    }
}

namespace Spine.Unity.AttachmentTools
{
    public static class AttachmentRegionExtensions
    {
        /// <summary>A region attachment named after the sprite (no texture is copied).</summary>
        public static RegionAttachment ToRegionAttachmentPMAClone(this Sprite sprite, Shader shader)
        {
            if (sprite == null) throw new ArgumentNullException(nameof(sprite));
            // The shader argument is ignored.
            return new RegionAttachment(sprite.name);
        }
    }
}

namespace Spine.Unity.Examples
{
    /// <summary>Afterimage trail settings; no ghosts are drawn.</summary>
    public class SkeletonGhost : MonoBehaviour
    {
        public bool ghostingEnabled = true;
        public float spawnInterval = 1f / 30f;
        public int maximumGhosts = 10;
        public float fadeSpeed = 10;
    }
}
