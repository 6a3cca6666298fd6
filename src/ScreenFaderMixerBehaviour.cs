using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;

/// <summary>
/// Mixer of a ScreenFaderTrack: tints the bound Image with the weighted colours of the active
/// clips, and gives whatever weight is left to the Image's colour from before the track started.
/// </summary>
public class ScreenFaderMixerBehaviour : PlayableBehaviour
{
    private Color defaultColor;
    private Image trackBinding;
    private bool firstFrameHappened;

    public override void ProcessFrame(Playable playable, FrameData info, object playerData)
    {
        trackBinding = playerData as Image;
        if (trackBinding == null)
        {
            return;
        }

        if (!firstFrameHappened)
        {
            defaultColor = trackBinding.color;
            firstFrameHappened = true;
        }

        int inputCount = playable.GetInputCount();

        Color blendedColor = Color.clear;
        float totalWeight = 0f;

        for (int i = 0; i < inputCount; i++)
        {
            float inputWeight = playable.GetInputWeight(i);
            ScriptPlayable<ScreenFaderBehaviour> inputPlayable = (ScriptPlayable<ScreenFaderBehaviour>)playable.GetInput(i);
            ScreenFaderBehaviour input = inputPlayable.GetBehaviour();
            if (input == null)
            {
                continue;
            }

            blendedColor += input.color * inputWeight;
            totalWeight += inputWeight;
        }

        // For example, one black clip at weight 0.25 over a clear image gives black at alpha
        // 0.25.
        trackBinding.color = blendedColor + defaultColor * (1f - totalWeight);
    }

    /// <summary>
    /// The Image gets its own colour back when the timeline stops.
    /// </summary>
    public override void OnGraphStop(Playable playable)
    {
        firstFrameHappened = false;

        if (trackBinding == null)
        {
            return;
        }

        trackBinding.color = defaultColor;
    }
}
