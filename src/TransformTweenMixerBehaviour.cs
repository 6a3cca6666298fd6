using UnityEngine;
using UnityEngine.Playables;

/// <summary>
/// Mixer of a TransformTweenTrack: blends the position and rotation of every clip by its weight,
/// and gives whatever weight is left to the bound Transform's own position and rotation.
/// </summary>
public class TransformTweenMixerBehaviour : PlayableBehaviour
{
    private bool firstFrameHappened;

    public override void ProcessFrame(Playable playable, FrameData info, object playerData)
    {
        Transform trackBinding = playerData as Transform;
        if (trackBinding == null)
        {
            return;
        }

        Vector3 defaultPosition = trackBinding.position;
        Quaternion defaultRotation = trackBinding.rotation;

        int inputCount = playable.GetInputCount();

        float positionTotalWeight = 0f;
        float rotationTotalWeight = 0f;
        Vector3 blendedPosition = Vector3.zero;
        Quaternion blendedRotation = new Quaternion(0f, 0f, 0f, 0f);

        for (int i = 0; i < inputCount; i++)
        {
            ScriptPlayable<TransformTweenBehaviour> playableInput = (ScriptPlayable<TransformTweenBehaviour>)playable.GetInput(i);
            TransformTweenBehaviour input = playableInput.GetBehaviour();
            // A clip without an end has nowhere to go and takes no weight.
            if (input == null || input.endLocation == null)
            {
                continue;
            }

            float inputWeight = playable.GetInputWeight(i);

            // Without a start Transform, the tween starts where the binding stood on the first
            // frame.
            if (!firstFrameHappened && input.startLocation == null)
            {
                input.startingPosition = defaultPosition;
                input.startingRotation = defaultRotation;
            }

            double duration = playableInput.GetDuration();
            float normalisedTime = duration > 0 ? (float)(playableInput.GetTime() / duration) : 1f;
            float tweenProgress = input.EvaluateCurrentCurve(normalisedTime);

            if (input.tweenPosition)
            {
                positionTotalWeight += inputWeight;
                blendedPosition += Vector3.Lerp(input.startingPosition, input.endLocation.position, tweenProgress) * inputWeight;
            }

            if (input.tweenRotation)
            {
                rotationTotalWeight += inputWeight;

                Quaternion desiredRotation = Quaternion.Normalize(Quaternion.Slerp(input.startingRotation, input.endLocation.rotation, tweenProgress));
                // Keeps every rotation in the same hemisphere so the weighted sum does not cancel
                // out.
                if (Quaternion.Dot(blendedRotation, desiredRotation) < 0f)
                {
                    desiredRotation = Scale(desiredRotation, -1f);
                }
                blendedRotation = Add(blendedRotation, Scale(desiredRotation, inputWeight));
            }
        }

        blendedPosition += defaultPosition * (1f - positionTotalWeight);
        blendedRotation = Add(blendedRotation, Scale(defaultRotation, 1f - rotationTotalWeight));

        trackBinding.position = blendedPosition;
        trackBinding.rotation = Quaternion.Normalize(blendedRotation);

        firstFrameHappened = true;
    }

    public override void OnGraphStop(Playable playable)
    {
        firstFrameHappened = false;
    }

    private static Quaternion Scale(Quaternion q, float scale)
    {
        return new Quaternion(q.x * scale, q.y * scale, q.z * scale, q.w * scale);
    }

    private static Quaternion Add(Quaternion a, Quaternion b)
    {
        return new Quaternion(a.x + b.x, a.y + b.y, a.z + b.z, a.w + b.w);
    }
}
