/*
 * Runs a room's enemy waves on the server and ends the room's task once they are cleared. Start
 * rebuilds the wave list from child objects, sizes it from the current room, preloads, starts the
 * first remaining wave and listens for monster-count events. Each wave spawns one layer plus a few
 * random extra spawns. OnMonsterReduce starts later waves, and OnFinishTask shows the chest chosen
 * at start. spawnIndex is saved and restored through StorageItem, so a restored room resumes at
 * its next unspawned wave.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using NorbeVex;
using UnityEngine;

public class EnemySpawnGroup : MonoBehaviour, ITask
{
    public List<EnemySpawnLayer> layerList;
    public EnemySpawnLayer additionalLayer;
    public int spawnNextCount = 3;

    private int spawnIndex = 0;
    private bool isSpawning;
    [NonSerialized]
    public int additionalNumber = 0;
    GameObject chest;

    void Awake()
    {
        var storage = GetComponent<StorageItem>();
        if (storage == null) storage = gameObject.AddComponent<StorageItem>();
        storage.Setup(delegate()
        {
            storage.SetData("SpawnIndex", spawnIndex);
        }, delegate()
        {
            spawnIndex = (int)storage.GetData("SpawnIndex");
        });
    }

    IEnumerator Start()
    {
        // Setup waits for every client, then continues only on the server, so clients never
        // register listeners or tasks here.
        yield return new WaitUntil(() => JRNetworkManager.Instance.IsClientsReady);

        if (!Mirror.NetworkServer.active)
        {
            yield break;
        }

        Refresh();

        LootManager lm = GameManager.GetManager<LootManager>();
        LevelManager levelManager = GameManager.GetManager<LevelManager>();
        var room = levelManager.CurrentRoom;
        if (room != null)
        {
            if (room.type == RoomCategory.Common)
            {
                // Common rooms cut waves from the end down to EnemySpawnNumber; four layers with a
                // number of 2 keep layers 0 and 1.
                while (layerList.Count > room.EnemySpawnNumber)
                {
                    layerList.RemoveAt(layerList.Count - 1);
                }
            }

            if (levelManager.LevelType == LevelCategory.Final)
            {
                // Final levels get 1 or 2 extra spawns at random, since the int Range excludes 3.
                // Other levels get 1, 2 or 3 for MainIndex 4, 5 or 6 and none otherwise. Without a
                // room, the value stays 0.
                additionalNumber = UnityEngine.Random.Range(1, 3);
            }
            else
            {
                switch (room.MainIndex)
                {
                    case 4:
                        additionalNumber = 1;
                        break;
                    case 5:
                        additionalNumber = 2;
                        break;
                    case 6:
                        additionalNumber = 3;
                        break;
                    default:
                        additionalNumber = 0;
                        break;
                }
            }
        }
        for (int i = spawnIndex; i < layerList.Count; ++i)
        {
            layerList[i].Preload();
        }
        additionalLayer.Preload();
        // If every wave was already spawned, for example after a restore, no listener, task or
        // chest is set up.
        if (spawnIndex < layerList.Count)
        {
            StartCoroutine(Spawn(spawnIndex));
            GameManager.GetManager<UIManager>().OpenUIWindow(GlobalConstant.KeyUIEnemyRader);
            EventDispatcher.Instance.AddListener<MonsterReduceEvent>(OnMonsterReduce);
            GameManager.GetManager<LevelManager>().RegisterTask(this);
            if (room != null)
            {
                if (room.type == RoomCategory.Elite)
                {
                    chest = lm.GenerateChest(ChestType.Nice);
                }
                else if (room.type == RoomCategory.Common)
                {
                    chest = lm.GenerateChest(ChestType.Normal);
                }
            }
        }
    }

    void OnDestroy()
    {
        if (!Mirror.NetworkServer.active)
        {
            return;
        }
        EventDispatcher.Instance.RemoveListener<MonsterReduceEvent>(OnMonsterReduce);
        GameManager.GetManager<LevelManager>().UnregisterTask(this);
    }

    IEnumerator Spawn(int groupIndex)
    {
        // isSpawning blocks OnMonsterReduce until the layer and the extra spawns have both been
        // started, and spawnIndex advances only then. Only index 0 spawns as a first wave, with no
        // effects or delays.
        isSpawning = true;
        layerList[groupIndex].gameObject.SetActive(true);
        yield return StartCoroutine(layerList[groupIndex].StartSpawn(groupIndex == 0));
        yield return StartCoroutine(additionalLayer.RandomSpawn(additionalNumber, groupIndex == 0));
        isSpawning = false;
        spawnIndex++;
    }

    void OnMonsterReduce(MonsterReduceEvent e)
    {
        if (isSpawning)
        {
            return;
        }
        // At a count of 2 the next wave starts with a 50% chance if spawnNextCount is at least 2.
        // At 1 it starts with 80% if spawnNextCount is at least 1, and at 0 it always starts.
        if (e.count < 3 && spawnIndex < layerList.Count)
        {
            switch (e.count)
            {
                case 3:
                    if (spawnNextCount >= 3 && UnityEngine.Random.Range(0f, 1f) < 0.2f)
                    {
                        StartCoroutine(Spawn(spawnIndex));
                    }
                    break;
                case 2:
                    if (spawnNextCount >= 2 && UnityEngine.Random.Range(0f, 1f) < 0.5f)
                    {
                        StartCoroutine(Spawn(spawnIndex));
                    }
                    break;
                case 1:
                    if (spawnNextCount >= 1 && UnityEngine.Random.Range(0f, 1f) < 0.8f)
                    {
                        StartCoroutine(Spawn(spawnIndex));
                    }
                    break;
                case 0:
                    StartCoroutine(Spawn(spawnIndex));
                    break;
            }
        }
        // Clear only when the count hits 0 after the last wave was spawned.
        if (e.count == 0 && spawnIndex >= layerList.Count)
        {
            OnFinishTask();
        }
    }

    public void OnFinishTask()
    {
        EventDispatcher.Instance.RemoveListener<MonsterReduceEvent>(OnMonsterReduce);
        var levelManager = GameManager.GetManager<LevelManager>();
        // A false result from UnregisterTask stops here, so the clear effects and chest follow
        // only for a task that was registered.
        if (!levelManager.UnregisterTask(this))
            return;
        var uiManager = GameManager.GetManager<UIManager>();
        uiManager.CloseUIWindow(GlobalConstant.KeyUIEnemyRader);
        ClientManager.Instance.RpcSpawn(GlobalConstant.KeyAreaClear);
        // 不在实际房间中，不掉落箱子
        if (levelManager.CurrentRoom == null)
            return;
        var lm = GameManager.GetManager<LootManager>();
        lm.ShowChest(chest);
    }

    /// <summary>
    /// Every child but the last becomes a wave in sibling order, and the last child is the extra
    /// layer. With four children, children 0 to 2 are waves. With no children, an empty
    /// AdditionalLayer is created and there are no waves.
    /// </summary>
    public void Refresh()
    {
        layerList = new List<EnemySpawnLayer>();
        for (int i = 0; i < transform.childCount - 1; i++)
        {
            layerList.Add(transform.GetChild(i).GetComponent<EnemySpawnLayer>());
        }
        if (transform.childCount == 0)
        {
            var newLayer = new GameObject("AdditionalLayer");
            newLayer.AddComponent<EnemySpawnLayer>();
            newLayer.transform.SetParent(transform);
        }
        additionalLayer = transform.GetChild(transform.childCount - 1).GetComponent<EnemySpawnLayer>();
    }
}
