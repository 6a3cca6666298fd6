/*
 * Plays one-shot sound effects from pools of AudioSources. A lazily created instance that persists
 * across scenes builds fixed arrays of sources for 2D, 3D, low-priority 3D and UI sounds and hands
 * them out in round-robin order. Callers either pass a clip directly or pass a key that is looked
 * up in globalSFX, whose entries supply random volume and pitch ranges. Each pool keeps its own
 * index, so when every source in a pool is busy, the next request restarts the source used longest
 * ago with the new clip. Mixer volumes are applied from saved settings one frame after creation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class SFXManager : MonoBehaviour
{
    static SFXManager instance;
    /// <summary>
    /// The first access instantiates the "SFXManager" prefab from Resources, keeps it across scene
    /// loads and builds its pools; later accesses return the same component.
    /// </summary>
    public static SFXManager SharedInstance
    {
        get
        {
            if (instance == null)
            {
                var obj = GameObject.Instantiate(Resources.Load<GameObject>("SFXManager"));
                DontDestroyOnLoad(obj);
                instance = obj.GetComponent<SFXManager>();
                instance.Init();
            }
            return instance;
        }
    }
    public AudioMixer sfxMixer;
    public AudioMixer uiMixer;

    public GameObject oneshot2d;
    public GameObject oneshot3d;
    public GameObject uiShot;

    /// <summary>
    /// Pool sizes are read only when Init builds the arrays, so changing them afterwards does not
    /// resize the pools; max3dChannel sizes both the normal and the low-priority 3D pools.
    /// </summary>
    public int max2dChannel = 5;
    public int max3dChannel = 5;
    public int maxUIChannel = 5;
    public SFXAsset[] globalSFX;

    AudioSource[] channel2dList;
    /// <summary>
    /// Next slot to use in channel2dList; wraps to 0 after max2dChannel - 1.
    /// </summary>
    int index2d;

    AudioSource[] channel3dList;
    AudioSource[] channel3dLowList;
    int index3d;
    int index3dLow;

    AudioSource[] uiSourceList;
    int indexUI;

    /// <summary>
    /// Each pool is built only if its array is still null, so repeat calls do not duplicate
    /// sources; every instantiated source is parented under this manager and so persists with it.
    /// </summary>
    private void Init()
    {
        if (channel2dList == null)
        {
            channel2dList = new AudioSource[max2dChannel];
            for (int i = 0; i < max2dChannel; i++)
            {
                var newObj = GameObject.Instantiate(oneshot2d);
                newObj.transform.parent = transform;
                channel2dList[i] = newObj.GetComponent<AudioSource>();
            }
        }

        if (channel3dList == null)
        {
            channel3dList = new AudioSource[max3dChannel];
            for (int i = 0; i < max3dChannel; i++)
            {
                var newObj = GameObject.Instantiate(oneshot3d);
                newObj.transform.parent = transform;
                channel3dList[i] = newObj.GetComponent<AudioSource>();
            }
        }

        if (channel3dLowList == null)
        {
            channel3dLowList = new AudioSource[max3dChannel];
            for (int i = 0; i < max3dChannel; i++)
            {
                var newObj = GameObject.Instantiate(oneshot3d);
                newObj.transform.parent = transform;
                channel3dLowList[i] = newObj.GetComponent<AudioSource>();
            }
        }

        if (uiSourceList == null)
        {
            uiSourceList = new AudioSource[maxUIChannel];
            for (int i = 0; i < maxUIChannel; i++)
            {
                var newObj = GameObject.Instantiate(uiShot);
                newObj.transform.parent = transform;
                uiSourceList[i] = newObj.GetComponent<AudioSource>();
            }
        }

        GlobalFunction.StartCoroutine(InitCoroutine(), true);
    }
    /// <summary>
    /// Waits one frame before reading the saved volume and writing the mixers, so those writes
    /// happen after the frame in which the manager was created.
    /// </summary>
    IEnumerator InitCoroutine()
    {
        yield return 0;
        ResetSfxVolume();
        ResetUIVolume();
    }
    public void ResetSfxVolume()
    {
        float vol = NorbeVexPlayerPrefs.GetFloat(GlobalConstant.SFX_VOLUME, GlobalConstant.Setting_SFXVolume_Default);
        SetSfxVolume(vol);
    }
    /// <summary>
    /// volume is a ratio that GlobalFunction.GetDbByRatio converts to decibels; the result is
    /// written to the sfx mixer's exposed "VOLUME" parameter.
    /// </summary>
    public void SetSfxVolume(float volume)
    {
        var db = GlobalFunction.GetDbByRatio(volume);
        sfxMixer.SetFloat("VOLUME", db);
    }
    /// <summary>
    /// Reads the same saved SFX_VOLUME setting as ResetSfxVolume, then applies it to the UI mixer.
    /// </summary>
    public void ResetUIVolume()
    {
        float vol = NorbeVexPlayerPrefs.GetFloat(GlobalConstant.SFX_VOLUME, GlobalConstant.Setting_SFXVolume_Default);
        SetUIVolume(vol);
    }
    public void SetUIVolume(float volume)
    {
        var db = GlobalFunction.GetDbByRatio(volume);
        uiMixer.SetFloat("VOLUME", db);
    }
    /// <summary>
    /// Searches globalSFX in order and uses the first entry whose key matches; an unknown, null or
    /// empty key plays nothing. For example, an entry with a pitch range of 0.8 to 1.2 plays at a
    /// pitch drawn uniformly between those bounds, inclusive.
    /// </summary>
    public void PlayGlobalSound(string key)
    {
        if (key == null || key == "")
        {
            return;
        }
        for (int i = 0; i < globalSFX.Length; i++)
        {
            if (key == globalSFX[i].key)
            {
                var volume = UnityEngine.Random.Range(globalSFX[i].minVolume, globalSFX[i].maxVolume);
                var pitch = UnityEngine.Random.Range(globalSFX[i].minPitch, globalSFX[i].maxPitch);
                PlaySound2D(globalSFX[i].clip, volume, pitch);
                break;
            }
        }
    }
    /// <summary>
    /// Same lookup as the 2D overload, but plays through a 3D pool at position.
    /// </summary>
    public void PlayGlobalSound(string key, Vector3 position, bool isLowPriority = false)
    {
        if (key == null || key == "")
        {
            return;
        }
        for (int i = 0; i < globalSFX.Length; i++)
        {
            if (key == globalSFX[i].key)
            {
                var volume = UnityEngine.Random.Range(globalSFX[i].minVolume, globalSFX[i].maxVolume);
                var pitch = UnityEngine.Random.Range(globalSFX[i].minPitch, globalSFX[i].maxPitch);
                PlaySound(globalSFX[i].clip, volume, pitch, position, isLowPriority);
                break;
            }
        }
    }

    /// <summary>
    /// Plays at the world origin with volume and pitch 1 and minDistance 1.
    /// </summary>
    public void PlaySound(AudioClip clip, bool isLowPriority)
    {
        PlaySound(clip, 1, 1, Vector3.zero, isLowPriority);
    }
    public void PlaySound(AudioClip clip, float volume, float pitch, Vector3 position, bool isLowPriority = false)
    {
        PlaySound(clip, volume, pitch, position, 1f, isLowPriority);
    }
    public void PlaySound(AudioClip clip, float volume, float pitch, Vector3 position, float minDistance, bool isLowPriority)
    {
        if (clip == null)
        {
            return;
        }
        AudioSource source = null;
        // Low-priority sounds use their own pool, so they only cut off other low-priority sounds
        // and never take a source from the normal 3D pool.
        if (isLowPriority == true)
        {
            source = channel3dLowList[index3dLow++];
            // With max3dChannel 5, the index takes the values 0 to 4; after slot 4 is taken it
            // becomes 5, which is past the last slot, so it resets to 0.
            if (index3dLow > max3dChannel - 1)
            {
                index3dLow = 0;
            }
        }
        else
        {
            source = channel3dList[index3d++];
            if (index3d > max3dChannel - 1)
            {
                index3d = 0;
            }
        }
        source.transform.position = position;
        source.pitch = pitch;
        source.clip = clip;
        source.volume = volume;
        // Within minDistance of the listener the sound plays at full volume; beyond it the sound
        // starts to fade with distance.
        source.minDistance = minDistance;

        source.Play();
    }

    /// <summary>
    /// Plays on the AudioSource of the oneshot2d object itself rather than on a pooled instance,
    /// and leaves its volume and pitch as they are.
    /// </summary>
    public void Playe2dSoundOneshot(AudioClip clip)
    {
        var source = oneshot2d.GetComponent<AudioSource>();
        source.clip = clip;
        source.Play();
    }

    /// <summary>
    /// Plays at volume 1 and pitch 1 through the 2D pool.
    /// </summary>
    public void PlaySound2D(AudioClip clip)
    {
        if (clip == null)
        {
            return;
        }
        PlaySound2D(clip, 1, 1);
    }

    public void PlaySound2D(AudioClip clip, float volume, float pitch)
    {
        if (clip == null)
        {
            return;
        }

        // The index is advanced on read and wrapped after playback, which gives the same
        // round-robin order as the 3D pools.
        var source = channel2dList[index2d++];
        source.clip = clip;
        source.volume = volume;
        source.pitch = pitch;
        source.Play();

        if (index2d > max2dChannel - 1)
        {
            index2d = 0;
        }
    }

    /// <summary>
    /// Same key lookup as PlayGlobalSound, but routed to the UI pool and its mixer.
    /// </summary>
    public void PlayGlobalUISound(string key)
    {
        if (key == null || key == "")
        {
            return;
        }

        for (int i = 0; i < globalSFX.Length; i++)
        {
            if (key == globalSFX[i].key)
            {
                var volume = UnityEngine.Random.Range(globalSFX[i].minVolume, globalSFX[i].maxVolume);
                var pitch = UnityEngine.Random.Range(globalSFX[i].minPitch, globalSFX[i].maxPitch);
                PlayUISound(globalSFX[i].clip, volume, pitch);
                break;
            }
        }
    }

    public void PlayUISound(AudioClip clip, float volume = 1, float pitch = 1)
    {
        if (clip == null)
        {
            return;
        }

        var source = uiSourceList[indexUI++];
        source.clip = clip;
        source.volume = volume;
        source.pitch = pitch;
        source.Play();

        if (indexUI > maxUIChannel - 1)
        {
            indexUI = 0;
        }
    }

    /// <summary>
    /// Stops every source in the 2D pool and in both 3D pools; UI sources keep playing.
    /// </summary>
    public void Stop()
    {
        for (int i = 0; i < channel2dList.Length; i++)
        {
            channel2dList[i].Stop();
        }
        for (int i = 0; i < channel3dList.Length; i++)
        {
            channel3dList[i].Stop();
        }
        for (int i = 0; i < channel3dLowList.Length; i++)
        {
            channel3dLowList[i].Stop();
        }
    }
}

/// <summary>
/// An entry in globalSFX that can be edited in the inspector: a lookup key, a clip, and inclusive
/// ranges from which each playback draws its volume and pitch.
/// </summary>
[System.Serializable]
public class SFXAsset
{
    public string key;
    public AudioClip clip;
    public float minVolume = 0.8f;
    public float maxVolume = 1.0f;
    public float minPitch = 0.8f;
    public float maxPitch = 1.2f;
}
