/*
 * Timeline track that changes Time.timeScale and has no binding. Its mixer records the time scale
 * when the graph starts, then each frame blends every clip's timeScale by that clip's weight with
 * the recorded value. When the graph stops, it writes the recorded value back.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

[Serializable]
public class TimeDilationBehaviour : PlayableBehaviour
{
    public float timeScale = 1;
}

[Serializable]
public class TimeDilationClip : PlayableAsset, ITimelineClipAsset
{
    public TimeDilationBehaviour template = new TimeDilationBehaviour();

    public ClipCaps clipCaps
    {
        // Extrapolation lets a clip keep its value before or after its own time range.
        get { return ClipCaps.Blending | ClipCaps.Extrapolation; }
    }

    public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
    {
        return ScriptPlayable<TimeDilationBehaviour>.Create(graph, template);
    }
}
public class TimeDilationMixerBehaviour : PlayableBehaviour
{
    float m_OldTimeScale = 1;

    public override void OnGraphStart(Playable playable)
    {
        m_OldTimeScale = Time.timeScale;
    }

    // NOTE: This function is called at runtime and edit time.  Keep that in mind when setting the values of properties.
    public override void ProcessFrame(Playable playable, FrameData info, object playerData)
    {
        int inputCount = playable.GetInputCount();
        
        float sumTimeScale = 0;
        float weightSum = 0;

        for (int i = 0; i < inputCount; i++)
        {
            float inputWeight = playable.GetInputWeight(i);
            weightSum += inputWeight;

            ScriptPlayable<TimeDilationBehaviour> inputPlayable = (ScriptPlayable<TimeDilationBehaviour>)playable.GetInput(i);
            TimeDilationBehaviour input = inputPlayable.GetBehaviour();

            sumTimeScale += inputWeight * input.timeScale; 
        }

        // Weight not covered by any clip falls back to the start value: one clip at 0.2 with
        // weight 0.5 and a start value of 1 gives 0.1 + 0.5 = 0.6, and with no active clip the
        // start value is kept.
        Time.timeScale = sumTimeScale + m_OldTimeScale * (1.0f - weightSum);
    }

    public override void OnGraphStop(Playable playable)
    {
        Time.timeScale = m_OldTimeScale;
    }
}

[TrackColor(0.855f, 0.8623f, 0.87f)]
[TrackClipType(typeof(TimeDilationClip))]
public class TimeDilationTrack : TrackAsset
{
    public override Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
    {
        return ScriptPlayable<TimeDilationMixerBehaviour>.Create(graph, inputCount);
    }
}
