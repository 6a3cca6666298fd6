/*
 * Runs a trap chest task. On Init the server generates a Trap chest, and each client instantiates
 * a local placeholder, unless saved data says the chest was already unlocked. Interacting starts
 * the task: it registers with LevelManager, listens for MonsterReduceEvent, hides the placeholder
 * and spawns an enemy wave from a random layer. Each time the monster count reaches zero, another
 * wave starts until count runs out. Then the chest is shown, the listener is removed and isUnlock
 * is set. isTasking blocks interaction while the waves run.
 */
using Mirror;
using NorbeVex;
using System;
using UnityEngine;

public class TreasureTrapTask : InteractiveObject, ITask
{
    public EnemySpawnLayer[] enemySpawnLayerList = null;
    public GameObject chestPrefab = null;
    public GameObject chestParticle = null;

    /// <summary>
    /// Exists only on clients, created locally by RpcInit rather than spawned over the network.
    /// </summary>
    GameObject trapChest = null;

    /// <summary>
    /// Server-side loot chest, generated in Init and shown only by OnFinishTask.
    /// </summary>
    GameObject chest = null;
    bool isUnlock = false;

    bool isTasking = false;

    private void Awake()
    {
        var source = GetComponent<StorageItem>();
        if (source == null) source = gameObject.AddComponent<StorageItem>();
        source.Setup(() =>
        {
            source.SetData("IsUnlock", isUnlock);
        }, () =>
        {
            isUnlock = source.GetData("IsUnlock");
        });
    }

    /// <summary>
    /// Waves still to spawn: with 2, the first two TaskMove calls spawn waves and the third
    /// finishes the task.
    /// </summary>
    int count = 2;
    protected override void Init()
    {
        base.Init();
        // Past base.Init, only the server generates the chest and drives the task.
        if (NetworkServer.active == false) return;
        var lootManger = GameManager.GetManager<LootManager>();
        if (isUnlock == false)
        {
            RpcInit();
            chest = lootManger.GenerateChest(ChestType.Trap);
           
        }
        else
        {
            EndInteraction();
        }
    }

    [ClientRpc]
    void RpcInit()
    {
        trapChest = Instantiate(chestPrefab, transform.position, Quaternion.identity);
       
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        EventDispatcher.Instance.RemoveListener<MonsterReduceEvent>(OnMonsterReduce);
        GameManager.GetManager<LevelManager>().UnregisterTask(this);
    }

    protected override void UpdateHighlight()
    {
        base.UpdateHighlight();
        // Null when no player is the current interactor.
        GameObject playerGO = CurrentInteractor != null ? CurrentInteractor.gameObject : null;
        RpcUpdateHighlight(interactors.Count > 0, playerGO);
    }

    [ClientRpc]
    void RpcUpdateHighlight(bool isHighlight, GameObject playerGO)
    {
        if (isHighlight)
        {
            PlayerObject target = playerGO.GetComponent<PlayerObject>();
            GameManager.GetManager<UIManager>().OpenUIPanel(GlobalConstant.KeyPanelTip, this, InfoPosition, target);
        }
        else
        {
            GameManager.GetManager<UIManager>().CloseUIPanel(GlobalConstant.KeyPanelTip, this);
        }
    }

    public override void OnInteraction(PlayerObject target)
    {
        base.OnInteraction(target);
        if (isUnlock == false)
        {
            // The task registers, subscribes and hides the placeholder before the first wave, so
            // the wave's monster events reach OnMonsterReduce.
            GameManager.GetManager<LevelManager>().RegisterTask(this);

            EventDispatcher.Instance.AddListener<MonsterReduceEvent>(OnMonsterReduce);
            RpcOnInteraction();
            // Set before EndInteraction, so CanInteractive rejects every player until OnFinishTask
            // clears it.
            isTasking = true;
            EndInteraction();
            TaskMove();
        }
    }

    [ClientRpc]
    void RpcOnInteraction()
    {
        PoolManager.SharedInstance.GetEntity(chestParticle, 1, false).transform.position = transform.position;

        trapChest.SetActive(false);
    }

    void TaskMove()
    {
        if (count > 0)
        {
            // A layer is picked at random for each wave, so the same layer can run twice.
            EnemySpawnLayer layer = enemySpawnLayerList[UnityEngine.Random.Range(0, enemySpawnLayerList.Length)];
            StartCoroutine(layer.StartSpawn(false, true));
            count--;
        }
        else
        {
            OnFinishTask();
        }
    }

    void OnMonsterReduce(MonsterReduceEvent e)
    {
        // Only a count of zero, with no monsters left, advances to the next wave or to completion.
        if(e.count == 0)
        {
            TaskMove();
        }
    }

    public void OnFinishTask()
    {

        GameManager.GetManager<LevelManager>().UnregisterTask(this);
        EventDispatcher.Instance.RemoveListener<MonsterReduceEvent>(OnMonsterReduce);
        RpcOnFinishTask();
        // The generated chest appears at this object's position only after the last wave is
        // cleared.
        GameManager.GetManager<LootManager>().ShowChest(chest, transform.position);
        isTasking = false;
        // Saved by the StorageItem callback, so a reload skips the trap and goes straight to
        // EndInteraction in Init.
        isUnlock = true;

    }

    [ClientRpc]
    void RpcOnFinishTask()
    {
        PoolManager.SharedInstance.GetEntity(chestParticle, 1, false).transform.position = transform.position;
    }

    public override bool CanInteractive(PlayerObject target)
    {
        return base.CanInteractive(target) && !isTasking;
    }
}
