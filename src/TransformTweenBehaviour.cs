using System;
using UnityEngine;
using UnityEngine.Playables;

/// <summary>
/// Data of one TransformTweenClip: the bound Transform moves from startLocation (or from where it
/// stood when the clip began, if there is none) to endLocation over the clip, along the chosen
/// curve. The mixer applies it.
/// </summary>
[Serializable]
public class TransformTweenBehaviour : PlayableBehaviour
{
    public enum TweenType
    {
        Linear,
        /// <summary>Fast at the start, slowing to a stop at the end.</summary>
        Deceleration,
        /// <summary>Slow at both ends, fastest in the middle.</summary>
        Harmonic,
    }

    public Transform startLocation;
    public Transform endLocation;
    public bool tweenPosition = true;
    public bool tweenRotation = true;
    public TweenType tweenType;

    /// <summary>
    /// Where the tween starts from. The mixer fills these from the bound Transform on its first
    /// frame when there is no startLocation.
    /// </summary>
    [NonSerialized] public Vector3 startingPosition;
    [NonSerialized] public Quaternion startingRotation = Quaternion.identity;

    public override void PrepareFrame(Playable playable, FrameData info)
    {
        // A start Transform is read every frame, so the tween follows it if it moves.
        if (startLocation != null)
        {
            startingPosition = startLocation.position;
            startingRotation = startLocation.rotation;
        }
    }

    /// <summary>
    /// Progress along the tween for a normalised clip time, both from 0 to 1. For example, time
    /// 0.5 gives 0.5 when linear, 0.75 when decelerating and 0.5 when harmonic.
    /// </summary>
    public float EvaluateCurrentCurve(float time)
    {
        time = Mathf.Clamp01(time);
        switch (tweenType)
        {
            case TweenType.Deceleration:
                return 1f - (1f - time) * (1f - time);
            case TweenType.Harmonic:
                return (1f - Mathf.Cos(time * Mathf.PI)) * 0.5f;
            default:
                return time;
        }
    }
}
