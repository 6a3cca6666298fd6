using UnityEngine.Playables;

/// <summary>
/// Mixer of a TransformTweenTrack.
/// </summary>
public class TransformTweenMixerBehaviour : PlayableBehaviour
{
}
