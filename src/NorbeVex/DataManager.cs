/*
 * Loads the game's configuration table and stores the player's lasting progress, and saves or
 * restores a single-player run as JSON. At Init it subscribes to game events and scene loads,
 * reads the Config asset into config, and loads any saved round. Progress such as currency, clear
 * counts, codex visibility and unlocks, kill tallies, character unlocks and talent levels goes
 * through NorbeVexPlayerPrefs under string keys. Boss rush records and the round snapshot go
 * through MultiPlatformFileIO. Many writes only set isWaitSave, and the next scene load flushes
 * everything through Save. Init must run before any other member, because config and roundData are
 * set there.
 */
using Mirror;
using SimpleJSON;
using System;
using System.Collections.Generic;
using tabtoy;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace NorbeVex
{
    // 本地持久化数据
    public class DataManager : IManager
    {
        // 持久化存档标签
        private readonly string ROUND_DATA = "ROUND_DATA";
        private readonly string HARD_MODE = "HARD_MODE";
        private readonly string PASS_GAME = "PASS_GAME";
        /// <summary>
        /// The hard-mode degree is appended to this key, so degree 3 is stored as "PASS_GAME_3" and
        /// holds how many times the game was cleared at that degree.
        /// </summary>
        private readonly string PASS_GAME_PREFIX = "PASS_GAME_";
        /// <summary>
        /// A team of one uses the solo record; any other team size uses the couple record.
        /// </summary>
        private readonly string BOSS_RUSH_RECORD_SOLO = "BOSS_RUSH_RECORD_SOLO";
        private readonly string BOSS_RUSH_RECORD_COUPLE = "BOSS_RUSH_RECORD_COUPLE";
        /// <summary>
        /// Each of these prefixes is joined to an item, creature, weapon or character key to form
        /// one preference name per entry, for example "UNLOCK_" + key.
        /// </summary>
        private readonly string AVAILABLE_PREFIX = "AVAILABLE_";        // 生物图鉴可见
        private readonly string UNLOCK_PREFIX = "UNLOCK_";              // 生物图鉴解锁
        private readonly string CREATURE_DEAD_PREFIX = "CREATURE_DEAD_";  // 玩家干掉生物
        private readonly string WEAPON_KILL_PREFIX = "WEAPON_KILL_";    // 装备击中生物
        private readonly string UNLOCK_CHARACTER_PREFIX = "UNLOCK_CHARACTER_";  // 角色解锁
        /// <summary>
        /// The player key is appended with no separator, giving names like "PLAYER_TALENT" + key.
        /// </summary>
        private readonly string PLAYER_TALENT = "PLAYER_TALENT";                // 角色天赋

        /// <summary>
        /// 配置数据
        /// </summary>
        public Config config;

        /// <summary>
        /// WaitSave sets this flag and Save clears it. OnSceneLoad checks it to decide whether to
        /// flush.
        /// </summary>
        private bool isWaitSave;                   // 是否推迟存储

        // 局内数据
        private JSONObject roundData;

        #region 储存常规数据

        /// <summary>
        /// The getter defaults to false. The setter only marks a pending save, so the flag reaches
        /// storage on the next scene load.
        /// </summary>
        public bool PassGuide
        {
            get => NorbeVexPlayerPrefs.GetBool(GlobalConstant.PASS_GUIDE, false);
            set
            {
                NorbeVexPlayerPrefs.SetBool(GlobalConstant.PASS_GUIDE, value);
                WaitSave();
            }
        }

        // 果核货币
        public int Core
        {
            // Defaults to 0 when nothing is stored.
            get => NorbeVexPlayerPrefs.GetInt(GlobalConstant.FRUIT_CORE, 0);
            set
            {
                // The comparison uses the value before clamping. Lowering the amount (spending)
                // saves at once. Raising it only updates the preference and asks for no save.
                bool save = value < Core;

                // Negative values are stored as 0. Setting -5 while Core is 10 still counts as a
                // decrease, so the 0 is saved immediately.
                if (value < 0) {
                    value = 0;
                }

                NorbeVexPlayerPrefs.SetInt(GlobalConstant.FRUIT_CORE, value);

                if (save) {
                    Save();
                }
            }
        }
        #endregion

        /// <summary>
        /// Subscribes to events first, then deserializes config, then loads the round file.
        /// </summary>
        public void Init()
        {
            // 监听事件
            EventDispatcher.Instance.AddListener<GamePrepairEvent>(OnGamePrepair);
            EventDispatcher.Instance.AddListener<GameEndEvent>(OnGameEnd);
            EventDispatcher.Instance.AddListener<GameOverEvent>(OnGameOver);
            EventDispatcher.Instance.AddListener<GameFinishEvent>(OnGameFinish);
            EventDispatcher.Instance.AddListener<CreatureDeadBeforeEvent>(OnCreatureDeadBefore);
            SceneManager.sceneLoaded += OnSceneLoad;

            // 加载配置
            DataReader reader = new DataReader(new System.IO.MemoryStream((Resources.Load("Config") as TextAsset).bytes));
            // A failed header is only logged, and Config.Deserialize still runs on the same reader
            // afterwards.
            if (!reader.ReadHeader()) {
                Debug.LogError("Can't load config.");
            }

            this.config = new Config();
            Config.Deserialize(config, reader);

            // 尝试加载本地存档
            this.roundData = MultiPlatformFileIO.Load(ROUND_DATA).AsObject;
        }

        /// <summary>
        /// Removes exactly the handlers that Init added.
        /// </summary>
        public void Release()
        {
            // 监听事件
            EventDispatcher.Instance.RemoveListener<GamePrepairEvent>(OnGamePrepair);
            EventDispatcher.Instance.RemoveListener<GameEndEvent>(OnGameEnd);
            EventDispatcher.Instance.RemoveListener<GameOverEvent>(OnGameOver);
            EventDispatcher.Instance.RemoveListener<GameFinishEvent>(OnGameFinish);
            EventDispatcher.Instance.RemoveListener<CreatureDeadBeforeEvent>(OnCreatureDeadBefore);
            SceneManager.sceneLoaded -= OnSceneLoad;
        }

        public void Update()
        {
        }

        // -------------------------------------
        // 存档处理

        // 将保存操作推迟到合适时机
        public void WaitSave()
        {
            // Writes nothing here; OnSceneLoad flushes when the next scene loads.
            isWaitSave = true;
        }

        // 存储
        public void Save()
        {
            // Flushes preferences first and then writes roundData as it is, including an empty
            // object left by DeleteRound. It then clears the pending flag.
            NorbeVexPlayerPrefs.Save(true);
            WriteRound();
            isWaitSave = false;
        }

        // 删除所有本地存档
        public void DeleteAllData()
        {
            // The in-memory round is reset along with its file, so IsRoundExist becomes false at
            // once. DeleteAll then wipes every preference, including currency, unlocks and talent
            // levels.
            MultiPlatformFileIO.Clear(ROUND_DATA);
            roundData = new JSONObject();
            MultiPlatformFileIO.Clear(HARD_MODE);
            MultiPlatformFileIO.Clear(BOSS_RUSH_RECORD_SOLO);
            MultiPlatformFileIO.Clear(BOSS_RUSH_RECORD_COUPLE);

            NorbeVexPlayerPrefs.DeleteAll();
        }

        // -------------------------------------
        // 配置相关

        public GameObject GetPrefabByID(int id)
        {
            string prefabPath = null;

            // All four tables are checked in turn and a later match overwrites the path, so an ID
            // found in both Item and Pet loads the Pet prefab.
            ItemDefine item = config.GetItemByID(id, null);
            if (item != null) {
                prefabPath = "Item/" + item.Prefab;
            }
            WeaponDefine weapon = config.GetWeaponByID(id, null);
            if (weapon != null) { 
                prefabPath = "Weapon/" + weapon.Prefab;
            }
            EnemyDefine enemy = config.Enemy.Find(x => x.ID == id);
            if (enemy != null) {
                prefabPath = "Enemy/" + enemy.Prefab;
            }
            PetDefine pet = config.Pet.Find(x => x.ID == id);
            if (pet != null) {
                prefabPath = "Pet/" + pet.Prefab;
            }

            // A null path means no table matched. The ID is logged and null is returned.
            if(prefabPath != null) {
                return Resources.Load<GameObject>(prefabPath);
            } else {
                Debug.Log("未找到物体：" + id);
                return null;
            }
        }
        /// <summary>
        /// Works like GetPrefabByID but matches on Key. The same override order applies: Item, then
        /// Weapon, then Enemy, then Pet.
        /// </summary>
        public GameObject GetPrefabByKey(string key)
        {
            string prefabPath = null;

            ItemDefine item = config.Item.Find(x=>x.Key == key);
            if (item != null) {
                prefabPath = "Item/" + item.Prefab;
            }
            WeaponDefine weapon = config.Weapon.Find(x => x.Key == key);
            if (weapon != null) {
                prefabPath = "Weapon/" + weapon.Prefab;
            }
            EnemyDefine enemy = config.Enemy.Find(x => x.Key == key);
            if (enemy != null) {
                prefabPath = "Enemy/" + enemy.Prefab;
            }
            PetDefine pet = config.Pet.Find(x => x.Key == key);
            if (pet != null) {
                prefabPath = "Pet/" + pet.Prefab;
            }

            if(prefabPath != null) {
                return Resources.Load<GameObject>(prefabPath);
            } else {
                Debug.Log("未找到物体：" + key);
                return null;
            }
        }
        /// <summary>
        /// Returns on the first match, checking the weapon atlas before the enemy atlas. Items and
        /// pets are not searched, so their keys log and return null.
        /// </summary>
        public Sprite GetSpriteByKey(string key)
        {
            WeaponDefine weapon = config.Weapon.Find(x => x.Key == key);
            if (weapon != null)
            {
                return Resources.Load<UnityEngine.U2D.SpriteAtlas>("SpriteAtlas/Weapon").GetSprite(weapon.Prefab);
            }
            EnemyDefine enemy = config.Enemy.Find(x => x.Key == key);
            if (enemy != null)
            {
                return Resources.Load<UnityEngine.U2D.SpriteAtlas>("SpriteAtlas/Enemy").GetSprite(enemy.Prefab);
            }

            Debug.Log("未找到贴图：" + key);
            return null;
        }

        /// <summary>
        /// Rates 0 to 3 add 10% per step. Any other rate, negative ones included, gets 1.4x. For
        /// example, Damage 10 at rate 2 gives 12. An unknown key returns 0.
        /// </summary>
        public float GetWeaponDamageByKey(string key, int rate = 0)
        {
            WeaponDefine weapon = config.Weapon.Find(x => x.Key == key);
            if (weapon != null) {
                switch (rate) {
                    case 0:
                        return weapon.Damage;
                    case 1:
                        return weapon.Damage * 1.1f;
                    case 2:
                        return weapon.Damage * 1.2f;
                    case 3:
                        return weapon.Damage * 1.3f;
                    default:
                        return weapon.Damage * 1.4f;
                }
            } else {
                Debug.Log("未找到对应武器：" + key);
                return 0;
            }
        }
        public WeaponDefine GetWeaponDefine(string key)
        {
            // Returns null when no weapon has this key.
            return config.Weapon.Find(x => x.Key == key);
        }

        public PlayerDefine GetPlayerDefineByCharacter(Character character)
        {
            return config.Player.Find(x=>x.Character == character);
        }

        #region 存储通关数据
        public bool PassGame
        {
            get => NorbeVexPlayerPrefs.GetBool(PASS_GAME, false);
            set => NorbeVexPlayerPrefs.SetBool(PASS_GAME, value);
        }

        public int GetPassGameCount(int hardModeDegree)
        {
            // Returns 0 for a degree that has never been cleared.
            return NorbeVexPlayerPrefs.GetInt(PASS_GAME_PREFIX + hardModeDegree, 0);
        }

        public void PlusPassGameCount(int hardModeDegree)
        {
            // Reads, adds one and writes back. No save is requested here.
            int passCount = GetPassGameCount(hardModeDegree);
            passCount++;

            NorbeVexPlayerPrefs.SetInt(PASS_GAME_PREFIX + hardModeDegree, passCount);
        }

        // 设置BossRush记录
        public bool SetBossRushRecord(float time, Character[] characters, int star)
        {
            // Loads the current record for the same team size so the new result can be compared
            // with it.
            float t; Character[] c; int s;
            GetBossRushRecord(characters.Length, out t, out c, out s);

            // A stored time of 0 means no record exists. Otherwise, more stars win, and equal
            // stars need a shorter time. With 2 stars at 300 s stored, 2 stars at 280 s or 3 stars
            // at 400 s replace it, but 1 star at 100 s does not.
            if (t == 0 || star > s || (star == s && time < t)) {
                JSONObject save = new JSONObject();

                JSONArray arr = new JSONArray();
                foreach (var item in characters) {
                    arr.Add((int)item);
                }
                save["Characters"] = arr;
                save["Star"] = star;
                save["Time"] = time; 

                // The team size picks the file. Only a single character goes to the solo record.
                if (characters.Length == 1) {
                    MultiPlatformFileIO.Save(BOSS_RUSH_RECORD_SOLO, save, true);
                } else {
                    MultiPlatformFileIO.Save(BOSS_RUSH_RECORD_COUPLE, save, true);
                }
                // True tells the caller that the new result became the record.
                return true;
            }
            else {
                return false;
            }
        }

        // 获取BossRush记录
        public void GetBossRushRecord(int teamSize, out float time, out Character[] characters, out int star)
        {
            // Uses the same team-size split as SetBossRushRecord.
            JSONNode record;
            if (teamSize == 1) {
                record = MultiPlatformFileIO.Load(BOSS_RUSH_RECORD_SOLO);
            } else {
                record = MultiPlatformFileIO.Load(BOSS_RUSH_RECORD_COUPLE);
            }

            // An empty node means no record. The zero time is what SetBossRushRecord treats as "no
            // record".
            if (record.Count == 0) {
                characters = null;
                time = 0;
                star = 0;
            } else {
                JSONNode characterArray = record["Characters"];
                characters = new Character[characterArray.Count];

                for (int i = 0; i < characterArray.Count; i++) {
                    // Characters were saved as integer enum values and are cast back in their
                    // saved order.
                    characters[i] = (Character)characterArray[i].AsInt;
                }

                time = record["Time"].AsFloat;
                star = record["Star"].AsInt;
            }
        }

        #endregion

        #region 生物、物品图鉴
        /// <summary>
        /// 解锁值是否用金币解锁
        /// </summary>
        public bool IsNeedUnlockByBuy(int lockValue) => lockValue == -1;

        /// <summary>
        /// 解锁值是否为BossRush解锁
        /// </summary>
        public bool IsNeedUnlockByBossRush(int lockValue) => lockValue > 0;

        /// <summary>
        /// 可见
        /// </summary>
        public bool IsItemAvailable(string key)
        {
            // An entry is visible when flagged visible or when it is already unlocked, so
            // unlocking implies visibility.
            bool caculate = NorbeVexPlayerPrefs.GetBool(AVAILABLE_PREFIX + key, false);
            bool unlock = IsManualItemUnlock(key);

            return caculate || unlock;
        }
        public void SetItemAvailable(string key)
        {
            // Skips the write when the entry is already visible, including when visibility comes
            // only from the unlock flag.
            if (IsItemAvailable(key)) {
                return;
            }

            NorbeVexPlayerPrefs.SetBool(AVAILABLE_PREFIX + key, true);
        }

        public bool IsManualItemUnlock(string key)
        {
            return NorbeVexPlayerPrefs.GetBool(UNLOCK_PREFIX + key, false);
        }
        /// <summary>
        /// 解锁
        /// </summary>
        public void SetManualItemUnlock(string key)
        {
            // The unlock tip and the flag happen only the first time for a key.
            if (!IsManualItemUnlock(key)) {
                GameManager.GetManager<UIManager>().OpenUnlockManualTip(key);
                NorbeVexPlayerPrefs.SetBool(UNLOCK_PREFIX + key, true);
            }

            // UnlockItemEvent is raised on every call, even when the key was already unlocked.
            // Each repeated kill past the threshold raises it again.
            EventDispatcher.Instance.Raise(new UnlockItemEvent());
        }

        /// <summary>
        /// 获取生物死亡次数
        /// </summary>
        public int GetCreatureDeadCount(string key)
        {
            // Counts how many times a creature with this key was killed, players included.
            return NorbeVexPlayerPrefs.GetInt(CREATURE_DEAD_PREFIX + key, 0);
        }

        /// <summary>
        /// 获取生物解锁所需的次数
        /// </summary>
        public int GetCreatureUnlockNeedCount(string key)
        {
            EnemyDefine define = config.Enemy.Find(x => x.Key == key);
            if (define == null) {
                // An unknown key gets int.MaxValue, so its death count can never reach the
                // threshold.
                return int.MaxValue;
            }

            // Ordinary enemies need 20 kills, while Leader and Boss categories need 3.
            int count = 20;
            if (define.EnemyCategory == EnemyCategory.Leader ||
                define.EnemyCategory == EnemyCategory.Boss) {
                count = 3;
            }

            return count;
        }

        /// <summary>
        /// 获取武器击杀生物数量
        /// </summary>
        public int GetWeaponKillCount(string key)
        {
            return NorbeVexPlayerPrefs.GetInt(WEAPON_KILL_PREFIX + key, 0);
        }

        /// <summary>
        /// 获取武器解锁所需的击杀次数
        /// </summary>
        public int GetWeaponUnlockNeedCount(string key)
        {
            // Every weapon needs 20 kills; the key does not change the result.
            return 20;
        }

        public int GetManualCreatureUnlockCount()
        {
            int count = 0;

            // Counts unlocked entries among config.Enemy only, so other unlocked keys are not
            // included.
            foreach (EnemyDefine item in config.Enemy) {
                if (IsManualItemUnlock(item.Key)) {
                    count++;
                }
            }

            return count;
        }

        public int GetManualWeaponUnlockCount()
        {
            int count = 0;

            // Same count over config.Weapon.
            foreach (WeaponDefine item in config.Weapon) {
                if (IsManualItemUnlock(item.Key)) {
                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// 生物死亡
        /// </summary>
        private void OnCreatureDeadBefore(CreatureDeadBeforeEvent e)
        {
            // Only deaths flagged as kills are tallied.
            if (!e.isKilled) {
                return;
            }

            // The death tally grows for every killed creature, including player characters.
            int deadCount = GetCreatureDeadCount(e.creature.key);
            deadCount++;
            // 记录击杀次数
            NorbeVexPlayerPrefs.SetInt(CREATURE_DEAD_PREFIX + e.creature.key, deadCount);

            // Players keep their death tally but never unlock a codex entry.
            if (e.creature is PlayerObject) {
                return;
            }

            // 图鉴解锁
            if (deadCount >= GetCreatureUnlockNeedCount(e.creature.key)) {
                SetManualItemUnlock(e.creature.key);
            }

            // Creatures with isMinoin set still count toward their own codex entry but give no
            // weapon credit.
            if (e.creature.isMinoin) {
                return;
            }

            List<SCPlayer> players = GameManager.GetManager<LogicManager>().GetPlayers();
            // Every living player gets credit for one kill with the weapon currently held, not
            // only the killer. With two living players holding the same weapon key, that key gains
            // 2 for one kill.
            foreach (SCPlayer player in players) {
                if (!player.creature.isAlive) {
                    continue;
                }

                string weaponKey = player.creature.CurrentWeapon.keyName;
                
                int killCount = GetWeaponKillCount(weaponKey);
                killCount++;
                
                // 记录击杀次数
                NorbeVexPlayerPrefs.SetInt(WEAPON_KILL_PREFIX + weaponKey, killCount);

                // 图鉴解锁
                if (killCount >= GetWeaponUnlockNeedCount(weaponKey)) {
                    SetManualItemUnlock(weaponKey);
                }
            }
        }
        #endregion

        #region 角色解锁
        public bool IsCharacterUnlock(Character character)
        {
            // An unknown character is locked. A price of 0 is free, and a stored flag unlocks any
            // price.
            PlayerDefine define = config.Player.Find(x => x.Character == character);
            if (define != null) {
                if (define.UnlockPrice == 0) {
                    return true;
                }
                else if (NorbeVexPlayerPrefs.GetBool(UNLOCK_CHARACTER_PREFIX + character.ToString(), false)){
                    return true;
                }
                else if(define.UnlockPrice == -1 && GetPassGameCount(3) > 0) {
                    return true;
                }
                else if(define.UnlockPrice == -2 && GetPassGameCount(6) > 0) {
                    return true;
                }
            }
            return false;
        }
        public void SetCharacterUnlock(Character character)
        {
            // Characters already unlocked by price or clear count get no stored flag. Their unlock
            // keeps depending on those rules.
            if (IsCharacterUnlock(character)) { 
                return; 
            }

            NorbeVexPlayerPrefs.SetBool(UNLOCK_CHARACTER_PREFIX + character.ToString(), true);
        }
        #endregion

        #region 角色天赋
        private PlayerTalentDefine GetTalentDefine(string playerKey, int level)
        {
            // Matches the level and compares the Character enum's name with playerKey, so the key
            // must be spelled exactly like the enum member.
            PlayerTalentDefine define = config.PlayerTalent.Find(t => t.Level == level && t.Character.ToString() == playerKey);
            if (define == null) {
                Debug.LogWarning("Can't find " + playerKey + " talent LV." + level);
            }

            return define;
        }

        public string GetTalentBuff(string playerKey, int level)
        {
            PlayerTalentDefine define = GetTalentDefine(playerKey, level);
            if(define == null) {
                // A missing talent definition yields an empty string; GetTalentCost likewise
                // yields 0.
                return "";
            }

            return define.Buff;
        }
        public string GetTalentInfo(string playerKey, int level)
        {
            PlayerTalentDefine define = GetTalentDefine(playerKey, level);
            if (define == null) {
                return "";
            }

            return define.Info;
        }
        public int GetTalentCost(string playerKey, int level)
        {
            PlayerTalentDefine define = GetTalentDefine(playerKey, level);
            if (define == null) {
                return 0;
            }

            return define.Cost;
        }

        /// <summary>
        /// A character with no stored value is at talent level 0.
        /// </summary>
        public int GetTalentLevel(string playerKey)
        {
            return NorbeVexPlayerPrefs.GetInt(PLAYER_TALENT + playerKey, 0);
        }

        public int MaxTalentLevel(string playerKey)
        {
            // The number of talent rows for this character is treated as its highest level; a
            // character with no rows gives 0.
            List<PlayerTalentDefine> define = config.PlayerTalent.FindAll(t => t.Character.ToString() == playerKey);
            if (define == null) {
                return 0;
            }

            return define.Count;
        }

        public int UpgradeTalent(string playerKey)
        {
            // Adds one to the stored level and returns the new value. It does not compare against
            // MaxTalentLevel or request a save.
            int level = GetTalentLevel(playerKey);
            level++;
            
            NorbeVexPlayerPrefs.SetInt(PLAYER_TALENT + playerKey, level);

            return level;
        }

        public void ResetTalent(string playerKey)
        {
            // Sets the level back to 0 without touching the currency or requesting a save.
            NorbeVexPlayerPrefs.SetInt(PLAYER_TALENT + playerKey, 0);
        }
        #endregion

        #region 局内数据

        /// <summary>
        /// 将局内数据存储到字段上
        /// </summary>
        public void SaveRound()
        {
            LogicManager logicManager = GameManager.GetManager<LogicManager>();
            // Snapshots only a started game with one local player in single-player network mode.
            // Otherwise the previous roundData is left as it was.
            if (!logicManager.IsGameStart() || logicManager.localTeamSize > 1 || !JRNetworkManager.Instance.IsSinglePlayer) {
                return;
            }

            // A fresh object replaces the old one, so no keys carry over from an earlier snapshot.
            roundData = new JSONObject();

            LevelManager levelManager = GameManager.GetManager<LevelManager>();
            LootManager lootManager = GameManager.GetManager<LootManager>();
            StatisticManager statisticManager = GameManager.GetManager<StatisticManager>();

            // These key names must match the ones LoadRound reads back.
            roundData["IsBossRush"] = logicManager.IsBossRush();
            roundData["LogicManager"] = logicManager.Serialize();
            roundData["LevelManager"] = levelManager.Serialize();
            roundData["LootManager"] = lootManager.Serialize();
            roundData["StatisticManager"] = statisticManager.Serialize();
            roundData["SceneStorageManager"] = SceneStorageManager.SharedInstance.Serialize();

            List<SCPlayer> players = logicManager.GetPlayers();

            JSONArray playersData = new JSONArray();
            // Players are stored in GetPlayers order, and LoadRound replays them in that order.
            for (int i = 0; i < players.Count; i++) {
                playersData.Add(players[i].Serialize());
            }
            roundData["Players"] = playersData;
        }

        /// <summary>
        /// 将局内数据写入存档
        /// </summary>
        public void WriteRound()
        {
            // Writes whatever roundData holds, which may be an empty object after DeleteRound.
            MultiPlatformFileIO.Save(ROUND_DATA, roundData, true);
        }

        /// <summary>
        /// 加载局内数据
        /// </summary>
        /// <returns>是否成功加载</returns>
        public bool LoadRound()
        {
            // Returns false when nothing is loaded in memory, without touching any manager.
            if (!IsRoundExist) {
                return false;
            }

            LogicManager logicManager = GameManager.GetManager<LogicManager>();
            LevelManager levelManager = GameManager.GetManager<LevelManager>();
            LootManager lootManager = GameManager.GetManager<LootManager>();
            StatisticManager statisticManager = GameManager.GetManager<StatisticManager>();

            bool isBossRush = false;
            LogicManager l; LevelManager le; LootManager lo; StatisticManager s;
            JSONObject ss;

            // Every manager's data is parsed into locals before any is applied, so a parse failure
            // leaves the managers as they were, apart from the cleared players.
            try {
                isBossRush = roundData["IsBossRush"];
                l = LogicManager.Deserialize(roundData["LogicManager"]);
                le = LevelManager.Deserialize(roundData["LevelManager"]);
                lo = LootManager.Deserialize(roundData["LootManager"]);
                s = StatisticManager.Deserialize(roundData["StatisticManager"]);
                ss = roundData["SceneStorageManager"].AsObject;

                // Existing players are cleared before each saved player entry is handed to
                // SCPlayer.Deserialize.
                logicManager.ClearPlayer();

                JSONNode.ValueEnumerator playersData = roundData["Players"].Values;
                while (playersData.MoveNext()) {
                    SCPlayer.Deserialize(playersData.Current);
                }

            } catch (Exception e) {
                // Any exception discards the round: players are cleared, roundData is emptied with
                // a deferred save, and the load reports failure.
                Debug.Log("存档出错:" + e);
                logicManager.ClearPlayer();
                DeleteRound();
                return false;
            }

            // StartGame runs before the LoadData calls, so the restored state is applied to a
            // freshly started game.
            logicManager.StartGame(isBossRush);
            logicManager.LoadData(l);
            levelManager.LoadData(le);
            lootManager.LoadData(lo);
            statisticManager.LoadData(s);
            SceneStorageManager.SharedInstance.LoadData(ss);

            List<SCPlayer> players = logicManager.GetPlayers();
            foreach (SCPlayer player in players) {
                // Players are hidden until LoadScene finishes the saved room, and its callback
                // shows them again.
                player.creature.gameObject.SetActive(false);
                player.creature.UIShow(false);
            }
            SceneStorageManager.SharedInstance.LoadScene(levelManager.CurrentRoom, () => {
                foreach (SCPlayer player in players) {
                    player.creature.gameObject.SetActive(true);
                    player.creature.UIShow(true);
                }
            });

            return true;
        }

        /// <summary>
        /// 是否有局内存档
        /// </summary>
        public bool IsRoundExist => roundData.Count > 0;

        /// <summary>
        /// 删除局内数据
        /// </summary>
        public void DeleteRound()
        {
            // Only memory is cleared. The file is overwritten with the empty object on the next
            // Save, after a scene load.
            roundData = new JSONObject();

            WaitSave();
        }
        #endregion

        #region 事件
        private void OnGamePrepair(GamePrepairEvent e)
        {
            bool isLocalPlayerHost = NetworkServer.active;
        }

        /// <summary>
        /// Writes the current in-memory round without taking a new snapshot first.
        /// </summary>
        private void OnGameEnd(GameEndEvent e)
        {
            // 客户端不主动保存，仅由服务器端通知保存
            if (!NetworkServer.active) {
                return;
            }

            WriteRound();
        }

        private void OnGameFinish(GameFinishEvent e)
        {
            // Any finish sets PassGame, boss rush included, but only non-boss-rush finishes add to
            // the per-degree clear count. The saved round is then discarded.
            PassGame = true;
            if (!e.isBossRush) {
                PlusPassGameCount(e.hardModeDegree);
            }

            DeleteRound();
        }

        private void OnGameOver(GameOverEvent e)
        {
            // A lost run also drops its saved round.
            DeleteRound();
        }

        private void OnSceneLoad(Scene s, LoadSceneMode m)
        {
            // Writes pending changes only when something asked for a deferred save.
            if (isWaitSave) {
                Save();
            }
        }
        #endregion
    }
}
