/*
 * Turns camera shake requests into Cinemachine Perlin noise on the virtual camera on the same
 * object. Awake finds the noise component and subscribes to CameraShakeEvent. Each event scales
 * its amplitude by the global ShakeVolume and starts a coroutine. The coroutine sets the noise
 * gains, waits the duration, then restores the idle gains that Start also applies.
 */
using UnityEngine;
using Cinemachine;
using DG.Tweening;
using System.Collections;
using NorbeVex;

public class CameraShakeController : MonoBehaviour
{
    /// <summary>
    /// Global multiplier applied to amplitude only, e.g. 0.1 at volume 0.5 gives 0.05; 0 silences
    /// shakes but keeps their duration and frequency.
    /// </summary>
    public static float ShakeVolume = 1f;
    /// <summary>
    /// Never assigned here, so CameraReset sets both gains to 0.
    /// </summary>
    float IdleAmplitude;
    float IdleFrequency;
    CinemachineBasicMultiChannelPerlin _perlin;

    protected virtual void Awake()
    {
        CinemachineVirtualCamera virtualCamera = GetComponent<CinemachineVirtualCamera>();
        _perlin = virtualCamera.GetCinemachineComponent<CinemachineBasicMultiChannelPerlin>();
        EventDispatcher.Instance.AddListener<CameraShakeEvent>(OnCameraShake);
    }

    protected virtual void Start() => CameraReset();

    private void OnDestroy()
    {
        // Unsubscribes so the dispatcher stops calling into a destroyed component.
        EventDispatcher.Instance.RemoveListener<CameraShakeEvent>(OnCameraShake);
    }

    void OnCameraShake(CameraShakeEvent e)
    {
        var amplitude = e.amplitude * ShakeVolume;
        ShakeCamera(e.duration, amplitude, e.frequency);
    }

    public virtual void ShakeCamera(float duration, float amplitude, float frequency)
    {
        StartCoroutine(ShakeCameraCo(duration, amplitude, frequency));
    }

    protected virtual IEnumerator ShakeCameraCo(float duration, float amplitude, float frequency)
    {
        _perlin.m_AmplitudeGain = amplitude;
        _perlin.m_FrequencyGain = frequency;
        // Duration is in scaled time, so a shake lasts longer while Time.timeScale is low.
        yield return new WaitForSeconds(duration);
        CameraReset();
    }

    public virtual void CameraReset()
    {
        _perlin.m_AmplitudeGain = IdleAmplitude;
        _perlin.m_FrequencyGain = IdleFrequency;
    }
}

public class CameraShakeEvent : Event
{
    public float duration;
    public float amplitude;
    public float frequency;

    public CameraShakeEvent(float duration, float amplitude, float frequency)
    {
        this.duration = duration;
        this.frequency = frequency;
        this.amplitude = amplitude;
    }
}
