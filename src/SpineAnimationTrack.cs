/*
 * Timeline track that starts Spine animations on a bound SkeletonAnimation. Each
 * SpineAnimationClip resolves its exposed SkeletonAnimation reference when the playable is
 * created, which also makes the skeleton data available through SkeletonDataAsset. The track
 * labels clips by animation name and builds a SpineAnimationMixerBehaviour. Each frame, that mixer
 * picks the input with the largest weight and sets its animation once per clip play, using HadPlay
 * to skip the later frames.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using Spine.Unity;

[Serializable]
public class SpineAnimationBehaviour : PlayableBehaviour
{
    [HideInInspector]
    public SkeletonAnimation spine;
    [SpineAnimation]
    public string name;
    public bool isLoop = false;

    public bool HadPlay
    {
        get; set;
    }

    public override void OnBehaviourPlay(Playable playable, FrameData info)
    {
        // Cleared at each clip start so that a replayed clip sets its animation again.
        HadPlay = false;
    }
}

[Serializable]
public class SpineAnimationClip : PlayableAsset, ITimelineClipAsset, IHasSkeletonDataAsset
{
    public SpineAnimationBehaviour animation = new SpineAnimationBehaviour();
    public ExposedReference<SkeletonAnimation> spine;

    public ClipCaps clipCaps
    {
        get { return ClipCaps.Blending; }
    }

    //IHasSkeletonDataAsset接口用于SpineAnimation引用
    public SkeletonDataAsset SkeletonDataAsset
    {
        // Null until CreatePlayable has resolved animation.spine.
        get { return (animation.spine == null) ? null : animation.spine.SkeletonDataAsset; }
    }

    // Factory method that generates a playable based on this asset
    public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
    {
        var playable = ScriptPlayable<SpineAnimationBehaviour>.Create(graph, animation);
        animation.spine = spine.Resolve(graph.GetResolver());
        return playable;
    }
}
public class SpineAnimationMixerBehaviour : PlayableBehaviour
{
    // NOTE: This function is called at runtime and edit time.  Keep that in mind when setting the values of properties.
    public override void ProcessFrame(Playable playable, FrameData info, object playerData)
    {
        SkeletonAnimation trackBinding = playerData as SkeletonAnimation;
        // Nothing happens while the track is unbound or the skeleton's state has not been built.
        if (trackBinding == null || trackBinding.state == null)
            return;

        int inputCount = playable.GetInputCount();

        float inputWeight = 0;
        // Starting at weight 0 with index -1 means an input at weight 0 is never chosen, and a tie
        // keeps the earlier input; weights 0.3 and 0.7 pick index 1.
        int index = -1;

        //按权重取最大的那条动画
        for (int i = 0; i < inputCount; i++)
        {
            float tempInputWeight = playable.GetInputWeight(i);
            if (tempInputWeight > inputWeight)
            {
                inputWeight = tempInputWeight;
                index = i;
            }
        }
  
        if (index != -1)
        {
            ScriptPlayable<SpineAnimationBehaviour> inputPlayable = (ScriptPlayable<SpineAnimationBehaviour>)playable.GetInput(index);
            SpineAnimationBehaviour input = inputPlayable.GetBehaviour();

            if(!input.HadPlay)
            {
                input.HadPlay = true;
                // Sets the animation on Spine track 0 and replaces whatever plays there; because
                // only one input is applied, overlapping clips switch rather than blend.
                trackBinding.state.SetAnimation(0, input.name, input.isLoop);
            }            
        }        
    }
}

[TrackColor(0.855f, 0.8623f, 0.87f)]
[TrackClipType(typeof(SpineAnimationClip))]
[TrackBindingType(typeof(SkeletonAnimation))]
public class SpineAnimationTrack : TrackAsset
{
    public override Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
    {
        foreach(var clip in GetClips())
        {
            var asset = (SpineAnimationClip)clip.asset;

            clip.displayName = asset.animation.name;
        }
        return ScriptPlayable<SpineAnimationMixerBehaviour>.Create(graph, inputCount);
    }
}
