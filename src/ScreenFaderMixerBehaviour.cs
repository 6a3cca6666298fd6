using UnityEngine.Playables;

/// <summary>
/// Mixer of a ScreenFaderTrack.
/// </summary>
public class ScreenFaderMixerBehaviour : PlayableBehaviour
{
}
