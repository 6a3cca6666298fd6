/*
 * A Timeline clip asset whose playable is a copy of `template` with start and end transforms
 * filled in. The transforms are resolved from exposed references through the graph's resolver,
 * since an asset cannot hold scene objects directly. The clip reports blending support.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

[Serializable]
public class TransformTweenClip : PlayableAsset, ITimelineClipAsset {
    public ExposedReference<Transform> startLocation;
    public ExposedReference<Transform> endLocation;

    public TransformTweenBehaviour template = new TransformTweenBehaviour();

    public ClipCaps clipCaps {
        get {
            return ClipCaps.Blending;
        }
    }

    public override Playable CreatePlayable(PlayableGraph graph, GameObject owner) {
        var playable = ScriptPlayable<TransformTweenBehaviour>.Create(graph, template);

        var b = playable.GetBehaviour();
        // The references are resolved anew on each CreatePlayable call, so they follow the
        // resolver the director gives.
        b.startLocation = startLocation.Resolve(graph.GetResolver());
        b.endLocation = endLocation.Resolve(graph.GetResolver());

        return playable;
    }
}
