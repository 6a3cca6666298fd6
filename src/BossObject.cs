/*
 * Boss creature that saves its alive flag, joins the level's task list when activated and hands
 * out a reward chest when killed. Active runs Init, registers the task, enables the behavior tree,
 * opens the boss health bar on clients and gives every player a BuffBossWithoutBeHurt. Outside
 * boss rush, and for every boss except BossHydraViper, Active also builds a chest and hides it on
 * clients. Dead calls OnFinishTask, which defers the reward to OnAfterKilled. There the hidden
 * chest is revealed and gets a bonus item only if each player still carries that buff.
 */
using System;
using BehaviorDesigner.Runtime;
using DG.Tweening;
using Mirror;
using NorbeVex;
using UnityEngine;
using Random = UnityEngine.Random;

public class BossObject : CreatureObject, ITask
{
    public GameObject specialLoot;
    public GameObject bodyDamage;
    public GameObject chest;
    public bool isWeak;

    protected override void Awake()
    {
        base.Awake();
        var storageItem = GetComponent<StorageItem>();
        if (storageItem == null)
        {
            storageItem = gameObject.AddComponent<StorageItem>();
        }
        // The first delegate writes isAlive under "IsAlive" when saving, and the second restores
        // it through the networked setter when loading.
        storageItem.Setup(() => storageItem.SetData("IsAlive", isAlive),
            () => NetworkisAlive = (bool)storageItem.GetData("IsAlive"));
        canRepel = false;
        gameObject.tag = "BOSS";
        // A boss whose saved state says it is dead is destroyed instead of being fought again.
        if (!isAlive)
        {
            Destroy(gameObject);
        }
    }

    public override void Init(int? id = null)
    {
        base.Init(id);
        isWeak = false;
        if (bodyDamage != null)
        {
            bodyDamage.SetActive(true);
        }

        // The body damage object is switched on for the fight and hidden again once the boss dies.
        OnDead += () =>
        {
            if (bodyDamage != null)
            {
                bodyDamage.SetActive(false);
            }
        };
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        var levelManager = GameManager.GetManager<LevelManager>();
        levelManager.UnregisterTask(this);
    }

    public void Pause()
    {
        behavior.enabled = false;
    }

    [ClientRpc]
    private void RpcActive()
    {
        var ui = Instantiate(Resources.Load<GameObject>("UI/UIBossHp")).GetComponent<UIBossHp>();
        ui.SetBoss(this);
    }

    public virtual void Active()
    {
        // Init runs before the task is registered and the behavior tree is enabled, so the boss
        // starts its fight from a fresh state.
        Init();
        var levelManager = GameManager.GetManager<LevelManager>();
        levelManager.RegisterTask(this);
        behavior.enabled = true;
        RpcActive();
        RpcHpInvoke(CurrentHp, HpMax);
        RpcShieldInvoke(CurrentShield, ShieldMax);
        foreach (var player in GameManager.GetManager<LogicManager>().GetPlayers())
        {
            player.creature.AddBuff(new BuffBossWithoutBeHurt());
        }

        var lootManager = GameManager.GetManager<LootManager>();
        // In boss rush no chest is built, and OnFinishTask also returns before any reward.
        if (GameManager.GetManager<LogicManager>().IsBossRush())
        {
            return;
        }

        if (!(this is BossHydraViper))
        {
            var amount = 0;
            // Unity's integer Random.Range leaves out its upper bound, so Forest gives 4–5, Desert
            // 8–11, SnowWorld 18–23 and Mushroom 28–35. Any other level type leaves the amount at
            // 0.
            switch (levelManager.LevelType)
            {
                case LevelCategory.Forest:
                    amount = Random.Range(4, 6);
                    break;
                case LevelCategory.Desert:
                    amount = Random.Range(8, 12);
                    break;
                case LevelCategory.SnowWorld:
                    amount = Random.Range(18, 24);
                    break;
                case LevelCategory.Mushroom:
                    amount = Random.Range(28, 36);
                    break;
            }

            var chestType = ChestType.Pro;
            // Stays 0 when no special loot prefab is assigned.
            var itemID = 0;
            if (specialLoot != null)
            {
                itemID = specialLoot.GetComponent<ItemObject>().id;
            }

            chest = lootManager.GenerateChest(chestType, 2, 0, amount, itemID);
            // The chest exists from the start but stays hidden on clients until OnFinishTask calls
            // ShowChest.
            ClientManager.Instance.RpcSetActive(chest, false);
        }
    }

    public override void Dead(bool isKilled = false)
    {
        base.Dead(isKilled);
        OnFinishTask();
    }

    public virtual void EnterWeakStatus()
    {
        isWeak = true;
    }

    public virtual void ExitWeakStatus()
    {
        isWeak = false;
    }

    protected override void HitShieldFX()
    {
    }

    public override float ChangeMoveSpeed(float percent)
    {
        // Does not call the base method, so speed modifiers have no effect on a boss.
        return 0;
    }

    public void OnFinishTask()
    {
        var levelManager = GameManager.GetManager<LevelManager>();
        var result = levelManager.ContainTask(this);
        // The task-list check stops a second call from adding another reward handler once the boss
        // has been unregistered.
        if (!result)
        {
            return;
        }

        RpcFocusBossDead();
        OnAfterKilled += () =>
        {
            // Only the first handler to remove the task goes on, so the reward is granted once.
            result = levelManager.UnregisterTask(this);
            if (!result)
            {
                return;
            }

            PoolManager.SharedInstance.GetEntity(GlobalConstant.KeyAreaClear);
            var lootManager = GameManager.GetManager<LootManager>();
            if (GameManager.GetManager<LogicManager>().IsBossRush())
            {
                return;
            }

            if (!(this is BossHydraViper))
            {
                //生成奖励
                var players = GameManager.GetManager<LogicManager>().GetPlayers();
                var allCompleted = true;
                foreach (var player in players)
                {
                    var mission = false;
                    // Iterates over a copy because RemoveBuff changes buffList during the loop.
                    foreach (var buff in player.creature.buffList.ToArray())
                    {
                        if (buff is BuffBossWithoutBeHurt)
                        {
                            mission = true;
                            player.creature.RemoveBuff(buff);
                        }
                    }

                    // A single player without the buff cancels the bonus. With no players,
                    // allCompleted stays true.
                    if (!mission)
                    {
                        allCompleted = false;
                    }
                }

                if (allCompleted && chest != null)
                {
                    var astroboyObject = PoolManager.SharedInstance.TakeOutEntity(GlobalConstant.KeySCboy);
                    NetworkServer.Spawn(astroboyObject);
                    chest.GetComponent<TreasureChest>().AddLoot(astroboyObject);
                }

                lootManager.ShowChest(chest);
                lootManager.LootLevel++;
            }
            else
            {
                // BossHydraViper drops 28–35 cores at its position instead of a chest.
                EventDispatcher.Instance.Raise(new CoreDropEvent(Random.Range(28, 36), transform.position));
            }
        };
    }

    [ClientRpc]
    private void RpcFocusBossDead()
    {
        CameraController.Main.FocusBossDead(this);
    }

    protected override GameObject AddFXFunction(string key)
    {
        var fx = base.AddFXFunction(key);
        fx.transform.localScale = Vector3.one * 1.5f;
        return fx;
    }
}
