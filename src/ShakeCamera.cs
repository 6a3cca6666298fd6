/*
 * Maps four named shake strengths to preset duration, amplitude and frequency values. It raises
 * them as a CameraShakeEvent, which CameraShakeController scales by ShakeVolume and plays. The
 * static method can be called from anywhere. Enabling the component plays its inspector-chosen
 * strength, so reactivating an object re-triggers the shake.
 */
using UnityEngine;
using NorbeVex;

public class ShakeCamera : MonoBehaviour {
    public enum ShakeAmplitude
    {
        Mild,
        Normal,
        Strong,
        Extreme
    }

    public ShakeAmplitude amplitude;

    void OnEnable()
    {
        StartShake(amplitude);
    }

    public static void StartShake(ShakeAmplitude customAmplitude)
    {
        float duration=0;
        float amplitude=0;
        float frequency=0;

        // Values outside the four cases leave all three at 0. Each listed step up adds 0.1 s, 0.05
        // amplitude and some frequency.
        switch(customAmplitude)
        {
            case ShakeAmplitude.Mild:
                duration = 0.2f;
                amplitude = 0.05f;
                frequency = 5;
                break;

            case ShakeAmplitude.Normal:
                duration = 0.3f;
                amplitude = 0.1f;
                frequency = 7;
                break;

            case ShakeAmplitude.Strong:
                duration = 0.4f;
                amplitude = 0.15f;
                frequency = 9;
                break;

            case ShakeAmplitude.Extreme:
                duration = 0.5f;
                amplitude = 0.2f;
                frequency = 10;
                break;
        }
        EventDispatcher.Instance.Raise(new CameraShakeEvent(duration, amplitude, frequency));
    }
}
