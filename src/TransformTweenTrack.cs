/*
 * A Timeline track bound to a Transform that holds TransformTweenClip clips. It combines them
 * through a TransformTweenMixerBehaviour playable with one input per clip. GatherProperties adds
 * nothing beyond the base call.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

[TrackColor (0.855f, 0.8623f, 0.870f)]
[TrackClipType (typeof (TransformTweenClip))]
[TrackBindingType(typeof(Transform))]
public class TransformTweenTrack : TrackAsset {
    public override Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount) {
        return ScriptPlayable<TransformTweenMixerBehaviour>.Create(graph, inputCount);
    }

    public override void GatherProperties(PlayableDirector director, IPropertyCollector driver) {
        base.GatherProperties(director, driver);
    }
}    
