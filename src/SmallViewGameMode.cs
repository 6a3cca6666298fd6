/*
 * Limits vision with a fog of war. Load creates a FogOfWar object that persists across scenes and
 * gives each player and pet a pooled fog item that follows its Center transform, recorded in data.
 * Birth and revive events add items, and the pre-death event and the creature's destroy callback
 * return them to the pool. Each room init resets the fog, and boss or elite rooms get a fixed item
 * at the boss or leader position a frame later. Unload unsubscribes, destroys the fog and returns
 * every recorded item.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using NorbeVex;
using Mirror;

public class SmallViewGameMode : GameMode
{
    FogOfWar fog;

    /// <summary>
    /// Maps a creature's Center transform to its following fog item. Only following items are
    /// stored, so items placed for bosses and leaders are not returned through this map.
    /// </summary>
    Dictionary<Transform, GameObject> data = new Dictionary<Transform, GameObject>();

    enum FogScale
    {
        Player,
        Pet,
        Leader,
        Boss,
    }

    public SmallViewGameMode()
    {
        describeTerm = "hardMode_lessview";
    }

    public override void Load()
    {
        base.Load();
        EventDispatcher.Instance.AddListener<CreatureBornEvent>(OnCreatureBorn);
        EventDispatcher.Instance.AddListener<CreatureDeadBeforeEvent>(OnCreatureDeadBefore);
        EventDispatcher.Instance.AddListener<CreatureReviveEvent>(OnCreatureRevive);
        GameManager.GetManager<LevelManager>().OnInitRoom += OnInitRoom;
        var go = GameObject.Instantiate((GameObject)Resources.Load<GameObject>("Prefab/FogOfWar"),
        Vector3.zero, Quaternion.identity);
        fog = go.GetComponent<FogOfWar>();
        GameObject.DontDestroyOnLoad(go);
        //添加玩家
        foreach (var p in GameManager.GetManager<LogicManager>().GetPlayers())
        {
            // Players and pets already alive at load need items, since the born listener only sees
            // later spawns.
            AddFogItem(p.creature, true, FogScale.Player);
            foreach (var pet in p.creature.petList)
            {
                AddFogItem(pet, true, FogScale.Pet);
            }
        }
    }

    public override void Unload()
    {
        base.Unload();
        EventDispatcher.Instance.RemoveListener<CreatureBornEvent>(OnCreatureBorn);
        EventDispatcher.Instance.RemoveListener<CreatureDeadBeforeEvent>(OnCreatureDeadBefore);
        EventDispatcher.Instance.RemoveListener<CreatureReviveEvent>(OnCreatureRevive);
        GameManager.GetManager<LevelManager>().OnInitRoom -= OnInitRoom;
        GameObject.Destroy(fog.gameObject);
        // If the pool is already gone, the items are not put back, but data is still cleared.
        if (PoolManager.SharedInstance != null)
        {
            foreach (var go in data.Values)
            {
                PoolManager.SharedInstance.PutBackEntity(go);
            }
        }
        data.Clear();
    }

    void OnInitRoom(RoomCategory type)
    {
        fog.Reset();
        if (type == RoomCategory.Boss)
        {
            GlobalFunction.StartCoroutine(FindBossCoroutine(), false);
        }
        if (type == RoomCategory.Elite)
        {
            GlobalFunction.StartCoroutine(FindLeaderCoroutine(), false);
        }
    }

    IEnumerator FindBossCoroutine()
    {
        // Waits one frame before the tag search, and only the first object tagged BOSS gets an
        // item.
        yield return 0;
        var boss = GameObject.FindWithTag("BOSS");
        if (boss != null)
        {
            var creature = boss.GetComponent<CreatureObject>();
            AddFogItem(creature, false, FogScale.Boss);
        }
    }

    IEnumerator FindLeaderCoroutine()
    {
        yield return 0;
        var boss = GameObject.FindWithTag("Leader");
        if (boss != null)
        {
            var creature = boss.GetComponent<CreatureObject>();
            AddFogItem(creature, false, FogScale.Leader);
        }
    }

    void OnCreatureBorn(CreatureBornEvent e)
    {
        if (e.creature.Faction == Faction.Player)
        {
            if (e.creature is PlayerObject)
            {
                AddFogItem(e.creature, true, FogScale.Player);
            }
            else
            {
                AddFogItem(e.creature, true, FogScale.Pet);
            }
        }
    }
    void OnCreatureRevive(CreatureReviveEvent e)
    {
        // Revive re-adds the item removed when the creature died.
        if (e.creature.Faction == Faction.Player)
        {
            if (e.creature is PlayerObject)
            {
                AddFogItem(e.creature, true, FogScale.Player);
            }
            else
            {
                AddFogItem(e.creature, true, FogScale.Pet);
            }
        }
    }
    void OnCreatureDeadBefore(CreatureDeadBeforeEvent e)
    {
        // Creatures without a recorded item fail TryGetValue, and nothing happens.
        RemoveFogItem(e.creature);
    }

    void AddFogItem(CreatureObject creature, bool isFollow, FogScale scale)
    {
        var template = Resources.Load<GameObject>("Prefab/FogOfWarItem");
        GameObject instance = null;
        var offset = new Vector3(0, 0, 40);
        if (isFollow)
        {
            // Items are keyed by Center, so a second born or revive event for a tracked creature
            // adds nothing.
            if (data.ContainsKey(creature.Center))
            {
                return;
            }
            instance = PoolManager.SharedInstance.TakeOutEntity(template, 1, false);
            GameObject.DontDestroyOnLoad(instance);
            data.Add(creature.Center, instance);
            var follow = instance.GetComponent<FollowTarget>();
            if (follow == null) follow = instance.AddComponent<FollowTarget>();
            // Follows Center at a z offset of 40. Each pass here subscribes another destroy
            // callback; later calls are harmless because RemoveFogItem checks data first.
            follow.SetTarget(creature.Center, offset);
            //死亡就回收
            creature.OnDestroyCreature += () => { RemoveFogItem(creature); };
        }
        else
        {
            instance = PoolManager.SharedInstance.GetEntity(template, 1, false);
            var follow = instance.GetComponent<FollowTarget>();
            if (follow == null) follow = instance.AddComponent<FollowTarget>();
            // Clears any target left on a reused pooled item, then places the item once at the
            // creature's position plus the offset.
            follow.SetTarget(null, null);
            instance.transform.position = creature.Center.position + offset;
        }
        // Scale multiplier by role: player and boss 2, leader 1, pet 0.5; any other value keeps 1.
        var viewScale = 1f;
        switch (scale)
        {
            case FogScale.Player:
                viewScale = 2;
                break;
            case FogScale.Pet:
                viewScale = 0.5f;
                break;
            case FogScale.Leader:
                viewScale = 1;
                break;
            case FogScale.Boss:
                viewScale = 2;
                break;
        }
        instance.transform.localScale = Vector3.one * viewScale;
    }
    void RemoveFogItem(CreatureObject creature)
    {
        if (data.TryGetValue(creature.Center, out var go))
        {
            // The entry is removed before the pool return, and a destroyed item that compares
            // equal to null is skipped.
            data.Remove(creature.Center);
            if (PoolManager.SharedInstance != null && go != null)
            {
                PoolManager.SharedInstance.PutBackEntity(go);
            }
        }
    }
}
