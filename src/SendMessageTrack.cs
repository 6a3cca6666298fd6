/*
 * Timeline track that sends a named message once to its bound GameObject each time a clip plays.
 * SendMessageTrack labels every clip with its message and builds a SendMessageMixerBehaviour with
 * one input per clip. Each SendMessageBehaviour clears its HadSend flag when its clip starts. On
 * frames where that input has full weight, the mixer calls SendMessage and sets the flag, so later
 * frames of the same clip send nothing.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

[Serializable]
public class SendMessageBehaviour : PlayableBehaviour
{
    public string message;

    public bool HadSend
    {
        get; set;
    }

    public override void OnBehaviourPlay(Playable playable, FrameData info)
    {
        // Reset at each start so that a clip which is replayed, or re-entered by scrubbing, sends
        // its message again.
        HadSend = false;
    }
}

[Serializable]
public class SendMessageClip : PlayableAsset, ITimelineClipAsset
{
    public SendMessageBehaviour behaviour = new SendMessageBehaviour();
    public ClipCaps clipCaps
    {
        get { return ClipCaps.None; }
    }

    public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
    {
        return ScriptPlayable<SendMessageBehaviour>.Create(graph, behaviour);
    }
}
public class SendMessageMixerBehaviour : PlayableBehaviour
{
    // NOTE: This function is called at runtime and edit time.  Keep that in mind when setting the values of properties.
    public override void ProcessFrame(Playable playable, FrameData info, object playerData)
    {
        // This is used below without a null check, so the track must be bound to a GameObject
        // before any clip reaches full weight.
        GameObject trackBinding = playerData as GameObject;

        int inputCount = playable.GetInputCount();

        for (int i = 0; i < inputCount; i++)
        {
            float inputWeight = playable.GetInputWeight(i);

            //防止到了下一个clip了，动画还对不上。强行判断小于1就停止更新
            if (inputWeight < 1)
            {
                continue;
            }

            ScriptPlayable<SendMessageBehaviour> inputPlayable = (ScriptPlayable<SendMessageBehaviour>)playable.GetInput(i);
            SendMessageBehaviour input = inputPlayable.GetBehaviour();

            if (!input.HadSend)
            {
                input.HadSend = true;
                trackBinding.SendMessage(input.message);
            }
        }
    }
}

[TrackColor(0.855f, 0.8623f, 0.87f)]
[TrackClipType(typeof(SendMessageClip))]
[TrackBindingType(typeof(GameObject))]
public class SendMessageTrack : TrackAsset
{
    public override Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
    {
        foreach (var clip in GetClips())
        {
            var asset = (SendMessageClip)clip.asset;

            // Shows the message text as the clip's label in the Timeline editor.
            clip.displayName = asset.behaviour.message;
        }
        return ScriptPlayable<SendMessageMixerBehaviour>.Create(graph, inputCount);
    }
}
