/*
 * Runs a boss-rush arena on the server: each entry in layers is spawned as one round, and the next
 * round starts once a MonsterReduceEvent reports zero enemies left. Before each round, clients
 * show a banner whose number sprite and boss and leader icons come from the matching rounds entry.
 * After the last layer the room unregisters its task, puts players in a protected win pose and
 * loads the BossRushEnding scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Mirror;
using Cinemachine;
using NorbeVex;
using UnityEngine.UI;

public class BossRushRoom : NetworkBehaviour, ITask
{
	public EnemySpawnLayer[] layers;
	public GameObject roundStartAni;
	public GameObject clearAni;
	public Image numberImage;
	public List<GameObject> bossIcons;
	public List<GameObject> leaderIcons;

	public RoundSetting[] rounds;
	public CinemachineVirtualCamera winCamera;
	
	private int index = 0;

	private void Start()
	{
		// Only the server drives spawning and listens to events; clients just receive the RPCs.
		if (!NetworkServer.active)
		{
			return;
		}
		GameManager.GetManager<DataManager>().SaveRound();

		EventDispatcher.Instance.AddListener<MonsterReduceEvent>(OnMonsterReduce);
		GameManager.GetManager<LevelManager>().RegisterTask(this);
		foreach (var layer in this.layers)
		{
			layer.Preload();
		}
		this.SpawnNext();
	}

	private void OnDestroy()
	{
		if (!NetworkServer.active)
		{
			return;
		}

		EventDispatcher.Instance.RemoveListener<MonsterReduceEvent>(OnMonsterReduce);
		GameManager.GetManager<LevelManager>().UnregisterTask(this);

		EventDispatcher.Instance.Raise(new CutsceneEndEvent());
	}

	private void SpawnNext()
	{
		if (this.index < this.layers.Length)
		{
			StartCoroutine(this.SpawnNextCoroutine());
		}
		else
		{
			this.OnFinishTask();
			StartCoroutine(this.ClearCoroutine());
		}
	}

	private IEnumerator SpawnNextCoroutine()
	{
		yield return new WaitForSeconds(2f);
		this.RpcSetRoundStartAniActive(true, index);
		yield return new WaitForSeconds(2.5f);
		this.RpcSetRoundStartAniActive(false, index);
		// index advances only after the layer's spawn coroutine completes, so both banner calls
		// and the spawn use the same round; rounds needs at least as many entries as layers.
		yield return this.StartCoroutine(this.layers[index].StartSpawn(false, false));

		this.index++;
	}

	[ClientRpc]
	private void RpcSetRoundStartAniActive(bool active, int index)
	{
		if (active)
		{
			this.numberImage.sprite = this.rounds[index].numberSprite;
			for(int i = 0; i < this.bossIcons.Count; i ++)
			{
				// enemyCount.x boss icons and enemyCount.y leader icons are shown; for example (1,
				// 2) enables only the first boss icon and the first two leader icons.
				this.bossIcons[i].SetActive(i < this.rounds[index].enemyCount.x);
			}
			for (int i = 0; i < this.leaderIcons.Count; i++)
			{
				this.leaderIcons[i].SetActive(i < this.rounds[index].enemyCount.y);
			}
		}

		this.roundStartAni.SetActive(active);
	}

	IEnumerator ClearCoroutine()
	{
		EventDispatcher.Instance.Raise(new CutscenePlayEvent());
		this.RpcWin();

		LogicManager logicManager = GameManager.GetManager<LogicManager>();
		foreach (var player in logicManager.GetPlayers())
		{
			player.creature.SetCanNotBeHurt(nameof(BossRushRoom));
			player.creature.HideCurrentWeapon(nameof(BossRushRoom));
			player.creature.PlayAnimation(0, "win", true, false, false);
		}
		logicManager.UnloadHardMode();

		yield return new WaitForSeconds(3.5f);
		this.clearAni.SetActive(false);
		SceneStorageManager.SharedInstance.LoadNewScene("BossRushEnding", null);
	}

	[ClientRpc]
	private void RpcWin()
	{
		if (Camera.main != null)
		{
			this.winCamera.transform.position = Camera.main.transform.position;
		}
		this.winCamera.gameObject.SetActive(true);
		
		if (Camera.main != null)
		{
			// The cast to Vector2 drops the camera's z, so the clear animation sits at the
			// camera's x and y with z set to 0.
			this.clearAni.transform.position = (Vector2)Camera.main.transform.position;
		}
		this.clearAni.SetActive(true);
	}

	private void OnMonsterReduce(MonsterReduceEvent e)
	{
		// A count of zero means the current round is cleared.
		if (e.count == 0)
		{
			this.SpawnNext();
		}
	}

	#region ITask
	public void OnFinishTask()
	{
		GameManager.GetManager<LevelManager>().UnregisterTask(this);
	}
	#endregion
}

[System.Serializable]
public class RoundSetting
{
	public Sprite numberSprite;
	public Vector2Int enemyCount;
}
