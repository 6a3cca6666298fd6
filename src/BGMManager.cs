/*
 * Plays background music through one instance that SharedInstance creates from a Resources prefab
 * on first use and keeps across scene loads. Scene loads and room unlocks pick music from a
 * SoundControl-tagged scene object or, lacking one, from the level's bgms entry, while room locks
 * switch to battle or boss music. Playback uses a 2D or a 3D source, and is3D records which one
 * pause and resume act on.
 */
using NorbeVex;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class BGMManager : MonoBehaviour
{
	public AudioMixer bgmMixer;
	public AudioSource bgmSource;
	public AudioSource bgmSource3D;
	public BGMAsset[] bgms;
	public AudioClip battleBGM;
	public AudioClip bossBattleBGM;

	/// <summary>
	/// Set by the last PlayBGM or PlayBGM3D call; StopBGM leaves it unchanged.
	/// </summary>
	private bool is3D;

	#region 属性
	public AudioSource BGMSource
	{
		get
		{
			if (!this.is3D)
			{
				return this.bgmSource;
			}
			else
			{
				return this.bgmSource3D;
			}
		}
	}
	#endregion

	#region Instance
	private static BGMManager instance;
	/// <summary>
	/// Set in OnDestroy, so afterwards SharedInstance returns null instead of instantiating a fresh
	/// prefab.
	/// </summary>
	private static bool applicationIsQuitting = false;
	public static BGMManager SharedInstance
	{
		get
		{
			if (applicationIsQuitting)
			{
				return null;
			}
			if (BGMManager.instance == null)
			{
				// Needs a prefab named BGMManager in a Resources folder with this component on its
				// root.
				GameObject go = Object.Instantiate(Resources.Load<GameObject>("BGMManager")) as GameObject;
				Object.DontDestroyOnLoad(go);
				BGMManager.instance = go.GetComponent<BGMManager>();
			}

			return BGMManager.instance;
		}
	}
	#endregion

	private void Awake()
	{
		SceneManager.sceneLoaded += this.ChangeScene;

		EventDispatcher.Instance.AddListener<LockRoomEvent>(this.OnLockRoom);
		EventDispatcher.Instance.AddListener<UnlockRoomEvent>(this.OnUnlockRoom);

		GlobalFunction.StartCoroutine(this.InitCoroutine(), true);
	}

	private void OnDestroy()
	{
		applicationIsQuitting = true;

		SceneManager.sceneLoaded -= this.ChangeScene;

		EventDispatcher.Instance.RemoveListener<LockRoomEvent>(this.OnLockRoom);
		EventDispatcher.Instance.RemoveListener<UnlockRoomEvent>(this.OnUnlockRoom);
	}

	private System.Collections.IEnumerator InitCoroutine()
	{
		yield return 0;

		//初始化背景音乐音量
		this.ResetVolume();
	}

	/// <summary>
	/// 重置音量
	/// </summary>
	public void ResetVolume()
	{
		float value = NorbeVexPlayerPrefs.GetFloat(GlobalConstant.BGM_VOLUME, GlobalConstant.Setting_BGMVolume_Default);
		this.SetVolume(value);
	}

	/// <summary>
	/// 设置音量
	/// </summary>
	/// <param name="volume"></param>
	public void SetVolume(float volume)
	{
		// The stored value is a linear ratio, while the mixer's exposed VOLUME parameter is set in
		// decibels.
		float dbValue = GlobalFunction.GetDbByRatio(volume);
		this.bgmMixer.SetFloat("VOLUME", dbValue);
	}

	/// <summary>
	/// 播放背景音乐
	/// </summary>
	/// <param name="bgm"></param>
	public void PlayBGM(AudioClip bgm)
	{
		if (bgm == null)
		{
			return;
		}
		// Only the 2D source is checked, so a clip already playing there keeps going instead of
		// restarting; scene loads and room unlocks can call this repeatedly without cutting the
		// track.
		if (this.bgmSource.clip == bgm && this.bgmSource.isPlaying)
		{
			return;
		}

		// StopBGM halts and clears both sources, so only the source set below holds a clip.
		this.StopBGM();
		this.is3D = false;
		this.bgmSource.clip = bgm;
		this.bgmSource.Play();
	}

	public void PlayBGM3D(AudioClip bgm, Vector3 pos)
	{
		if (bgm == null)
		{
			return;
		}
		if (this.bgmSource3D.clip == bgm && this.bgmSource3D.isPlaying)
		{
			return;
		}

		this.transform.position = pos;
		this.StopBGM();
		this.is3D = true;
		this.bgmSource3D.clip = bgm;
		this.bgmSource3D.Play();
	}

	public void PlayBGM(LevelCategory level)
	{
		// Plays the first matching entry; with no match the current music is left as it is.
		for (int i = 0; i < this.bgms.Length; i++)
		{
			if (this.bgms[i].level == level)
			{
				this.PlayBGM(this.bgms[i].clip);
				break;
			}
		}
	}

	public void PlayBattleBGM()
	{
		this.PlayBGM(this.battleBGM);
	}

	public void PlayBossBattleBGM()
	{
		this.PlayBGM(this.bossBattleBGM);
	}

	/// <summary>
	/// 停止播放背景音乐
	/// </summary>
	public void StopBGM()
	{
		this.bgmSource.Stop();
		this.bgmSource3D.Stop();
		this.bgmSource.clip = null;
		this.bgmSource3D.clip = null;
	}

	public void PauseBGM()
	{
		this.BGMSource.Pause();
	}

	public void ResumeBGM()
	{
		this.BGMSource.Play();
	}

	private void ChangeScene(Scene arg0, LoadSceneMode arg1)
	{
		this.PlayCustomBGM();
	}

	private void PlayCustomBGM()
	{
		// autoStopBGM silences music, otherwise a non-null bgmClip is played, and a null bgmClip
		// leaves the current track untouched.
		GameObject controlGO = GameObject.FindWithTag("SoundControl");
		if (controlGO == null)
		{
			this.PlayBGM(GameManager.GetManager<LevelManager>().LevelType);
			return;
		}

		SoundControl control = controlGO.GetComponent<SoundControl>();
		if (control.autoStopBGM)
		{
			this.StopBGM();
		}
		else if (control.bgmClip != null)
		{
			this.PlayBGM(control.bgmClip);
		}
	}

	/// <summary>
	/// Room types other than Boss, Battle, HardBattle and NPC, or no current room, keep the current
	/// track.
	/// </summary>
	private void OnLockRoom(LockRoomEvent e)
	{
		LevelManager levelManager = GameManager.GetManager<LevelManager>();
		if (levelManager.CurrentRoom != null)
		{
			RoomCategory roomType = levelManager.CurrentRoom.type;
			if (roomType == RoomCategory.Boss)
			{
				this.PlayBossBattleBGM();
			}
			else if (roomType == RoomCategory.Battle
				|| roomType == RoomCategory.HardBattle
				|| roomType == RoomCategory.NPC)
			{
				this.PlayBattleBGM();
			}
		}
	}

	/// <summary>
	/// Unlocking returns to the same music a fresh scene load would choose.
	/// </summary>
	private void OnUnlockRoom(UnlockRoomEvent e)
	{
		this.PlayCustomBGM();
	}
}

[System.Serializable]
public class BGMAsset
{
	public LevelCategory level;
	public AudioClip clip;
}
