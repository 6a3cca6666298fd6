/*
 * Runs a cage trap whose prisoner is rescued after clearing waves of enemies, with a reward picked
 * per cage; its game logic runs on the server, and client RPCs copy the cage visuals. Awake picks
 * a weighted random reward task that no other cage in the level already has, saves task and
 * progress through StorageItem, and preloads only the spawn groups that task will use. Init builds
 * the cage and networked NPC. The first interaction starts the waves: TaskMove spawns one wave
 * each time a MonsterReduceEvent reports zero, until the counts run out. OnFinishTask then unlocks
 * the cage, and a second interaction runs the rescue, whose callback drops the reward.
 */
using DG.Tweening;
using Mirror;
using Spine.Unity;
using NorbeVex;
using SimpleJSON;
using System;
using System.Collections.Generic;
using UnityEngine;

public class TrapCage : InteractiveObject, ITask
{
    public enum Task
    {
        /// <summary>
        /// None marks a cage with no task yet; it is saved as -1 and read back as -1 when no saved
        /// value exists.
        /// </summary>
        None = -1,
        Candy,
        Money,
        Hamburger,
        BossWeapon,
        Buff,
        Weapon,
        Pet,
        Core,
    }

    /// <summary>
    /// A per-task setup: rate is the weight for the random pick, layerCount holds easy, normal and
    /// hard wave counts in x, y and z, and superCount is the number of elite rounds.
    /// </summary>
    [Serializable]
    public class CageTask
    {
        public GameObject npcPrefab;
        public Task task;
        public float rate;
        public Vector3Int layerCount;
        public int superCount;
    }
    private Task task = Task.None;
    public List<CageTask> cageTask;
    public GameObject cagePrefab;
    public Transform npcPos;
    public EnemySpawnLayer[] easyLayers;
    public EnemySpawnLayer[] normalLayers;
    public EnemySpawnLayer[] hardLayers;
    public EnemySpawn[] leaderSpawns;

    CageTask taskContent;
    bool isUnlock;
    bool isFinished;
    NPCPrison cage;
    NPCCage npc;
    /// <summary>
    /// True while waves are running, so CanInteractive turns players away until OnFinishTask clears
    /// it.
    /// </summary>
    bool isTasking;
    public override bool CanInteractive(PlayerObject target)
    {
        return base.CanInteractive(target) && !isTasking;
    }

    void Awake()
    {
        if (NetworkServer.active == false) return;

        //寫入
        var storageComponent = GetComponent<StorageItem>();
        if (storageComponent == null) storageComponent = gameObject.AddComponent<StorageItem>();
        // The first callback writes the saved state and the second reads it back; unlock and
        // finished flags are cast directly, so they must be present in saved data.
        storageComponent.Setup( ()=>
        {
            storageComponent.SetData("Task", (int)task);
            storageComponent.SetData("IsUnlock", isUnlock);
            storageComponent.SetData("IsFinished", isFinished);
        }, ()=> 
        {
            task = (Task)((storageComponent.GetData("Task") != null)? storageComponent.GetData("Task").AsInt: -1);
            isUnlock = (bool)storageComponent.GetData("IsUnlock");
            isFinished = (bool)storageComponent.GetData("IsFinished");
        });

        var levelManager = GameManager.GetManager<LevelManager>();
        //如果沒有設定，隨機挑選牢籠的獎勵，亂敘
        //且任務沒有跟其他籠子任務重復
        if (task == Task.None)
        {

            // Works on a copy so the serialized cageTask list is never shortened by HandleTasks.
            var tempTasks = new List<CageTask>(); 
            tempTasks.AddRange(cageTask);
            HandleTasks(tempTasks);
            //如果清光了就都先加回來
            if (tempTasks.Count == 0)
            {
                levelManager.cageTasks.Clear();
                tempTasks.AddRange(cageTask);
                HandleTasks(tempTasks);
            }
            float[] rates = new float[tempTasks.Count];
            for (int i = 0; i < tempTasks.Count; i++)
            {
                rates[i] = tempTasks[i].rate;
            }
            // Each task's rate is its weight, so with rates 3 and 1 the first is drawn about three
            // times as often; the chosen task is then recorded so later cages skip it.
            task = tempTasks[GlobalFunction.Choose(rates)].task;
            levelManager.cageTasks.Add(task);
        }

        // CageTask is a class, so taskContent is the list entry itself and TaskMove's decrements
        // change that entry in place.
        taskContent = cageTask.Find(x => x.task == task);

        // Only wave groups with a count above zero are preloaded; the leader spawns are preloaded
        // only for elite rounds, although hard waves also use the first leader spawn.
        if (taskContent.layerCount.x > 0)
        {
            foreach (var layer in easyLayers)
            {
                layer.Preload();
            }
        }
        if (taskContent.layerCount.y > 0)
        {
            foreach (var layer in normalLayers)
            {
                layer.Preload();
            }
        }
        if (taskContent.layerCount.z > 0)
        {
            foreach (var layer in hardLayers)
            {
                layer.Preload();
            }
        }
        if (taskContent.superCount > 0)
        {
            foreach (var spawn in leaderSpawns)
            {
                spawn.Preload();
            }
        }
    }

    /// <summary>
    /// Filters the candidate list in place: BossWeapon goes when the loot manager cannot make one
    /// for this level type, and any task already taken by another cage goes too.
    /// </summary>
    void HandleTasks(List<CageTask> tempTasks)
    {
        var lootManager = GameManager.GetManager<LootManager>();
        var levelManager = GameManager.GetManager<LevelManager>();
        //移除沒東西的獎勵
        var bossWeapon = lootManager.GenerateBossWeapon(levelManager.LevelType);
        if (bossWeapon == null)
        {
            for (int i = 0; i < tempTasks.Count; i++)
            {
                if (tempTasks[i].task == Task.BossWeapon)
                {
                    tempTasks.RemoveAt(i);
                    // Stepping the index back after RemoveAt keeps the next element, which has
                    // shifted into slot i, from being skipped.
                    i--;
                }
            }
        }
        else
        {
            // The trial boss weapon only checks availability, so it is destroyed and unspawned to
            // keep it out of later draws.
            Destroy(bossWeapon);
            NetworkServer.UnSpawn(bossWeapon);//一定要加，不然不會重複抽到寶物
        }

        //移除已抽過的任務
        foreach (var task in levelManager.cageTasks)
        {
            for (int i = 0; i < tempTasks.Count; i++)
            {
                if (tempTasks[i].task == task)
                {
                    tempTasks.RemoveAt(i);
                    i--;
                }
            }
        }
    }

    protected override void Init()
    {
        base.Init();

        // Cages already rescued spawn nothing and just end interaction.
        if (NetworkServer.active == false) return;
        //已救援
        if (isFinished)
        {
            EndInteraction();
            return;
        }

        //生成籠子跟npc
        cage = Instantiate(cagePrefab, transform.position, Quaternion.identity, npcPos).GetComponent<NPCPrison>();
        RpcInstantiateCage();

        npc = Instantiate(cageTask.Find(x => x.task == task).npcPrefab, cage.npcPos.position, Quaternion.identity).GetComponent<NPCCage>();
        NetworkServer.Spawn(npc.gameObject);
        RpcInitNpc(npc.gameObject);
        // isFinished is always false here because finished cages returned early, so the NPC starts
        // disabled.
        npc.enabled = isFinished;
    }
    [ClientRpc]
    void RpcInstantiateCage()
    {
        // A host already made its cage in Init, so it skips a second copy.
        if (NetworkServer.active) return;//早期生成
        cage = Instantiate(cagePrefab, transform.position, Quaternion.identity, npcPos).GetComponent<NPCPrison>();
    }
    [ClientRpc]
    void RpcInitNpc(GameObject npc)
    {
        if (npc != null)
        {
            npc.transform.SetParent(cage.npcPos);
        }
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
        var player = CurrentInteractor != null ? CurrentInteractor.gameObject : null;
        // Shows the tip panel on clients while anyone is interacting, passing the current
        // interactor, and has the NPC call for help.
        RpcUpdateHighlight(interactors.Count > 0, player);
    }
    [ClientRpc]
    void RpcUpdateHighlight(bool isHighlight, GameObject playerGO)
    {
        if (isHighlight)
        {
            var player = playerGO.GetComponent<PlayerObject>();
            GameManager.GetManager<UIManager>().OpenUIPanel(GlobalConstant.KeyPanelTip, this, InfoPosition, player);
            if (npc != null)
            {
                npc.Help();
            }
        }
        else
        {
            GameManager.GetManager<UIManager>().CloseUIPanel(GlobalConstant.KeyPanelTip, this);
        }
    }
    public override void OnInteraction(PlayerObject target)
    {
        base.OnInteraction(target);
        //觸發劇情
        if (isUnlock)
        {
            EndInteraction();
            RpcStartRescue();
            // The reward is handed out only when the cage raises OnRescue, which makes the NPC
            // thankful, enables it and marks the cage finished.
            cage.OnRescue += () =>
            {
                npc.Thanks();
                npc.enabled = true;
                isFinished = true;
                //生成獎勵
                var lootManager = GameManager.GetManager<LootManager>();
                var levelManager = GameManager.GetManager<LevelManager>();
                GameObject generatedLoot = null;
                switch (task)
                {
                    case Task.Candy:
                        generatedLoot = lootManager.GenerateCandyOrShield();
                        break;
                    case Task.Money:
                        // The integer Range excludes its upper bound, so 100 to 149 coins drop at
                        // the NPC.
                        lootManager.DropCoin(UnityEngine.Random.Range(100, 150), npc.transform.position);
                        break;
                    case Task.Hamburger:
                        generatedLoot = lootManager.GenerateItem("Hamburger");
                        break;
                    case Task.Buff:
                        generatedLoot = lootManager.GenerateMonumentItem(null, true);
                        break;
                    case Task.BossWeapon:
                        generatedLoot = lootManager.GenerateBossWeapon(levelManager.LevelType);
                        generatedLoot.GetComponent<LootObject>().enabled = true;
                        break;
                    case Task.Pet:
                        generatedLoot = lootManager.GenerateChestPet(true);
                        break;
                    case Task.Weapon:
                        generatedLoot = lootManager.GenerateLevelWeapon(0, 0, 0);
                        generatedLoot.GetComponent<LootObject>().enabled = true;
                        break;
                    case Task.Core:
                        //掉28~35顆核心
                        int count = UnityEngine.Random.Range(28, 36);
                        lootManager.DropCore(count, npc.transform.position);
                        // The Core task hands the NPC over to an added SCboyObject instead of
                        // re-enabling NPCCage, and loops the happy animation.
                        npc.enabled = false;
                        //如果是SC男(Boss的npc)，需要執行別的行為
                        npc.gameObject.AddComponent<SCboyObject>();
                        npc.Thanks();
                        //npc跳起來慶祝
                        npc.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "happy", true);
                        break;
                }
                //如果有獎勵物件，那就掉出來
                if (generatedLoot != null)
                {
                    // Rotating the right vector by 210 to 330 degrees gives a unit direction below
                    // the horizontal, so the loot is thrown somewhere downward from the NPC.
                    Vector3 endPos = Quaternion.Euler(0, 0, UnityEngine.Random.Range(210f, 330f)) * Vector3.right;
                    GameManager.GetManager<LootManager>().AddLootObject(generatedLoot);
                    RpcDropSomething(generatedLoot, npc.transform.position, endPos);
                }
            };
        }
        //開始任務
        else
        {
            // Starts the run: the cage registers as an active task, listens for enemy counts,
            // raises the NPC, blocks interaction and spawns the first wave.
            GameManager.GetManager<LevelManager>().RegisterTask(this);
            EventDispatcher.Instance.AddListener<MonsterReduceEvent>(OnMonsterReduce);
            RpcUp();
            npc.TryHideBubble();
            isTasking = true;
            TaskMove();
        }
    }
    [ClientRpc]
    void RpcStartRescue()
    {
        cage.StartRescue();//怪物死完開始救援
    }
    [ClientRpc]
    void RpcDropSomething(GameObject go, Vector3 startPos, Vector3 endPos)
    {
        if (go == null) return;
        go.transform.position = startPos;
        GlobalFunction.DropSomeThing(go, endPos);
    }

    //推升Npc
    [ClientRpc]
    void RpcUp()
    {
        cage.Up();
    }

    /// <summary>
    /// Uses up one wave per call in the order easy, normal, hard, then elite, and finishes when all
    /// are zero. With layerCount (2,1,0) and superCount 1, calls go easy, easy, normal, elite,
    /// finish. Hard waves add the first leader, while elite rounds spawn a normal wave plus every
    /// leader.
    /// </summary>
    void TaskMove()
    {
        if (taskContent.layerCount.x > 0)
        {
            taskContent.layerCount.x--;
            LayerSpawn(easyLayers);
        }
        else if (taskContent.layerCount.y > 0)
        {
            taskContent.layerCount.y--;
            LayerSpawn(normalLayers);
        }
        else if (taskContent.layerCount.z > 0)
        {
            taskContent.layerCount.z--;
            LayerSpawn(hardLayers);
            EnemySpawn.CreateEnemy(leaderSpawns[0].Type, leaderSpawns[0].transform.position, true, true);

        }
        else if (taskContent.superCount > 0)
        {
            taskContent.superCount--;
            //生成菁英
            LayerSpawn(normalLayers);
            foreach (var spawn in leaderSpawns)
            {
                EnemySpawn.CreateEnemy(spawn.Type, spawn.transform.position, true, true);
            }
        }
        else
        {
            OnFinishTask();
        }
    }
    void LayerSpawn(EnemySpawnLayer[] layers)
    {
        // Picks one layer of the group at random and runs its spawn coroutine on this object.
        StartCoroutine(layers[UnityEngine.Random.Range(0, layers.Length)].StartSpawn());
    }
    void OnMonsterReduce(MonsterReduceEvent e)
    {
        // Only a report of zero remaining moves on to the next wave.
        if (e.count == 0)
        {
            TaskMove();
        }
    }

    /// <summary>
    /// Setting isUnlock here makes the next OnInteraction run the rescue branch.
    /// </summary>
    public void OnFinishTask()
    {
        isTasking = false;
        EventDispatcher.Instance.RemoveListener<MonsterReduceEvent>(OnMonsterReduce);
        GameManager.GetManager<LevelManager>().UnregisterTask(this);
        isUnlock = true;
        RpcDown();
    }
    [ClientRpc]
    void RpcDown()
    {
        cage.Down(); //npc下降
    }
}
