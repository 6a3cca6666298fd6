/*
 * Tracks statistics for one run by listening to dispatcher events: play time, monster kills, gold,
 * cores and the keys of killed bosses. Init zeroes the counters and registers four handlers, and
 * Release unregisters them. Update adds frame time, and a game-start event zeroes everything
 * again. The totals can be read out, written to JSON, and restored either into a new instance or
 * into an existing one.
 */
using SimpleJSON;
namespace NorbeVex
{
public class StatisticManager : IManager
{
  public float oncePlayTime;
  public int onceKill;
  public int onceGold;
  public int onceCore;
  public System.Collections.Generic.List<string> bossKeyList = new System.Collections.Generic.List<string>();
  public void Init()
  {
    // Counters are zeroed before the handlers are registered, so values from an earlier run are
    // not carried over.
    Reset();
    EventDispatcher.Instance.AddListener(new EventDispatcher.EventDelegate<PlayerLootGoldEvent>(this.OnPlayerLootGold));
    EventDispatcher.Instance.AddListener(new EventDispatcher.EventDelegate<PlayerLootCoreEvent>(this.OnPlayerLootCore));
    EventDispatcher.Instance.AddListener(new EventDispatcher.EventDelegate<CreatureDeadBeforeEvent>(this.OnCreatureDeadBefore));
    EventDispatcher.Instance.AddListener(new EventDispatcher.EventDelegate<GameStartEvent>(this.OnGameStart));
  }
  public void Release()
  {
    EventDispatcher.Instance.RemoveListener(new EventDispatcher.EventDelegate<PlayerLootGoldEvent>(this.OnPlayerLootGold));
    EventDispatcher.Instance.RemoveListener(new EventDispatcher.EventDelegate<PlayerLootCoreEvent>(this.OnPlayerLootCore));
    EventDispatcher.Instance.RemoveListener(new EventDispatcher.EventDelegate<CreatureDeadBeforeEvent>(this.OnCreatureDeadBefore));
    EventDispatcher.Instance.RemoveListener(new EventDispatcher.EventDelegate<GameStartEvent>(this.OnGameStart));
  }
  public void Update()
  {
    // Time is only added on frames where Update is called.
    oncePlayTime += UnityEngine.Time.deltaTime;
  }
  void Reset()
  {
    oncePlayTime = 0;
    onceKill = default(int);
    onceGold = default(int);
    onceCore = default(int);
    bossKeyList.Clear();
  }
  /// <summary>
  /// Copies the four counters out through ref parameters; the boss keys are read separately through
  /// GetBossKeys.
  /// </summary>
  public void GetOnceData(ref float playTime, ref int kill, ref int gold, ref int core)
  {
    playTime = oncePlayTime;
    kill = onceKill;
    gold = onceGold;
    core = onceCore;
  }
  public string[] GetBossKeys()
  {
    // Returns a new array, so callers cannot change the stored list.
    return bossKeyList.ToArray();
  }
  void OnPlayerLootGold(PlayerLootGoldEvent e)
  {
    // Gold from events with isFromPlayer set is skipped; for example, two events of 5 and 3 gold
    // with the flag clear leave onceGold at 8.
    if (!e.isFromPlayer)
    {
      onceGold += e.gold;
    }
  }
  void OnPlayerLootCore(PlayerLootCoreEvent e)
  {
    onceCore += e.core;
  }
  void OnCreatureDeadBefore(CreatureDeadBeforeEvent e)
  {
    // Only monster deaths are counted, and a boss adds its key on every death, so the same key can
    // appear more than once.
    if (e.creature.Faction == Faction.Monster)
    {
      if (e.creature is BossObject)
      {
        bossKeyList.Add(e.creature.key);
      }
      onceKill++;
    }
  }
  void OnGameStart(GameStartEvent e)
  {
    Reset();
  }
  public SimpleJSON.JSONNode Serialize()
  {
    SimpleJSON.JSONObject obj = new SimpleJSON.JSONObject();
    obj["OncePlayTime"] = oncePlayTime;
    obj["OnceKill"] = onceKill;
    obj["OnceGold"] = onceGold;
    obj["OnceCore"] = onceCore;
    SimpleJSON.JSONArray bossKeys = new SimpleJSON.JSONArray();
    for (int i = 0; i < bossKeyList.Count; i++)
    {
      bossKeys.Add(bossKeyList[i]);
    }
    obj["BossKeyList"] = bossKeys;
    return obj;
  }
  public static StatisticManager Deserialize(SimpleJSON.JSONNode json)
  {
    StatisticManager o = new StatisticManager();
    o.oncePlayTime = json["OncePlayTime"];
    o.onceKill = json["OnceKill"];
    o.onceGold = json["OnceGold"];
    o.onceCore = json["OnceCore"];
    foreach (System.Collections.Generic.KeyValuePair<string, SimpleJSON.JSONNode> current in json["BossKeyList"])
    {
      o.bossKeyList.Add(current.Value);
    }
    return o;
  }
  public void LoadData(StatisticManager manager)
  {
    oncePlayTime = manager.oncePlayTime;
    onceKill = manager.onceKill;
    onceGold = manager.onceGold;
    onceCore = manager.onceCore;
    // The list reference is shared rather than copied, so a later Reset on either manager clears
    // the boss keys of both.
    bossKeyList = manager.bossKeyList;
  }
}
}
