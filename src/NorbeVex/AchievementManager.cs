/*
 * Mirrors game achievements onto two backends, the steam and otherPlatform objects, by listening
 * to gameplay events and turning each one into an unlock or a progress change. Init creates both
 * backends, subscribes the handlers to EventDispatcher and then reconciles the two stores, while
 * Release unsubscribes the same seven handlers. Every write goes to both backends, keyed by the
 * enum member's name, but reads come only from otherPlatform. Init must run before any other
 * method, because the backend fields are null until then, and Update forwards the per-frame tick
 * to steam alone.
 */
using System;
using UnityEngine;

namespace NorbeVex
{
    public class AchievementManager : IManager
    {
        /// <summary>
        /// Receives the Init and Update calls and takes part in every write. During reconciliation
        /// its values are the ones held in progressOffline and localAchieved.
        /// </summary>
        public Steam steam;
        /// <summary>
        /// Created here but never initialised or ticked. It is the only source for GetAchievement
        /// and GetAchievementProgress.
        /// </summary>
        public OtherPlatform otherPlatform;
        public void Init()
        {
            steam = new Steam();
            steam.Init();
            otherPlatform = new OtherPlatform();
            EventDispatcher.Instance.AddListener<CreatureDeadBeforeEvent>(OnCreatureDeadBefore);
            EventDispatcher.Instance.AddListener<GameOverEvent>(OnGameOver);
            EventDispatcher.Instance.AddListener<GameFinishEvent>(OnGameClear);
            EventDispatcher.Instance.AddListener<RevivePartnerEvent>(OnRevivePartnerEvent);
            EventDispatcher.Instance.AddListener<LootRandomChestEvent>(OnLootRandomChest);
            EventDispatcher.Instance.AddListener<UnlockItemEvent>(OnUnloackItem);
            EventDispatcher.Instance.AddListener<PlayerLootGoldEvent>(OnPlayerLootGold);
            // Runs last, after both backends exist, so the first reconciliation can read both
            // stores.
            ReadAchievementFromPlatform();
        }
        public void Release()
        {
            // Removes exactly the handlers added in Init. The backend objects stay in place, so
            // queries and direct calls still reach them after Release.
            EventDispatcher.Instance.RemoveListener<CreatureDeadBeforeEvent>(OnCreatureDeadBefore);
            EventDispatcher.Instance.RemoveListener<GameOverEvent>(OnGameOver);
            EventDispatcher.Instance.RemoveListener<GameFinishEvent>(OnGameClear);
            EventDispatcher.Instance.RemoveListener<RevivePartnerEvent>(OnRevivePartnerEvent);
            EventDispatcher.Instance.RemoveListener<LootRandomChestEvent>(OnLootRandomChest);
            EventDispatcher.Instance.RemoveListener<UnlockItemEvent>(OnUnloackItem);
            EventDispatcher.Instance.RemoveListener<PlayerLootGoldEvent>(OnPlayerLootGold);
        }
        public void Update()
        {
            steam.Update();
        }
        public void ResetAllAchievement()
        {
            // Clears both stores. Nothing is re-synced afterwards.
            steam.ResetAllAchievement();
            otherPlatform.ResetAllAchievement();
        }
        public bool GetAchievement(AchievementType achievementType)
        {
            // The key is the enum member's name, so AchievementType.kill_boss_cake becomes
            // "kill_boss_cake". Only otherPlatform is asked.
            string _name = achievementType.ToString();
            return otherPlatform.GetAchievement(_name);
        }
        public int GetAchievementProgress(AchievementType achievementType)
        {
            string _name = achievementType.ToString();
            return otherPlatform.GetAchievementProgress(_name);
        }
        /// <summary>
        /// Brings both backends to the same state. For each configured achievement, progress is
        /// raised to the larger of the two values, and an unlock present on one side is copied to
        /// the other. Nothing is lowered or re-locked here.
        /// </summary>
        public void ReadAchievementFromPlatform()
        {
            var achList = GameManager.GetManager<DataManager>().config.Achievement.ToArray();
            foreach (var achData in achList)
            {
                // Only entries whose configured Progress is nonzero take part in the progress
                // sync. The unlock sync below runs for every entry.
                if (achData.Progress != 0)
                {
                    // progressSteam holds the otherPlatform value and progressOffline holds the
                    // steam value. Example: steam at 30 and otherPlatform at 45 sets steam to 45,
                    // and equal values change nothing.
                    int progressSteam = otherPlatform.GetAchievementProgress(achData.AchievementType.ToString());
                    int progressOffline = 0;
                    progressOffline = steam.GetAchievementProgress(achData.AchievementType.ToString());
                    if (progressOffline < progressSteam)
                    {
                        steam.MakeAchievementProgressTo(achData.AchievementType.ToString(), progressSteam);
                    }
                    if (progressOffline > progressSteam)
                    {
                        otherPlatform.MakeAchievementProgressTo(achData.AchievementType.ToString(), progressOffline);
                    }
                }
                // Unlock flags follow the same pattern: steamAchieved comes from otherPlatform and
                // localAchieved from steam, and whichever side is unlocked unlocks the other.
                bool steamAchieved = otherPlatform.GetAchievement(achData.AchievementType.ToString());
                bool localAchieved = false;
                localAchieved = steam.GetAchievement(achData.AchievementType.ToString());
                if (steamAchieved && !localAchieved)
                {
                    steam.MakeAchievement(achData.AchievementType.ToString());
                }
                if (localAchieved && !steamAchieved)
                {
                    otherPlatform.MakeAchievement(achData.AchievementType.ToString());
                }
            }
        }
        public void MakeAchievement(AchievementType achievementType)
        {
            // Unlocks on steam first, then on otherPlatform. There is no check for an existing
            // unlock, so repeated events repeat both calls.
            string _key = achievementType.ToString();
            steam.MakeAchievement(_key);
            otherPlatform.MakeAchievement(_key);
        }
        public void MakeAchievementProgressAdd(AchievementType achievementType, uint increaseValue)
        {
            string _key = achievementType.ToString();
            // The uint is cast to int, and in the default unchecked context a value above
            // int.MaxValue becomes negative.
            steam.MakeAchievementProgressAdd(_key, (int)increaseValue);
            otherPlatform.MakeAchievementProgressAdd(_key, (int)increaseValue);
        }
        public void MakeAchievementProgressTo(AchievementType achievementType, uint targetValue)
        {
            // Sets absolute progress rather than adding, so repeated calls with the same count
            // pass the same value again.
            string _key = achievementType.ToString();
            steam.MakeAchievementProgressTo(_key, (int)targetValue);
            otherPlatform.MakeAchievementProgressTo(_key, (int)targetValue);
        }
        void OnCreatureDeadBefore(CreatureDeadBeforeEvent e)
        {
            // The first switch counts kills of regular enemy kinds, mapping two creature keys to
            // each counter, and the second switch unlocks a boss achievement. The two lists share
            // no key, so a death triggers at most one of them, and unknown keys do nothing.
            switch (e.creature.key)
            {
                case "monster_ahpple":
                case "monster_ahppleLeader":
                    MakeAchievementProgressAdd(AchievementType.kill_apple_100, 1);
                    break;
                case "monster_pearYellow":
                case "monster_pearGreen":
                    MakeAchievementProgressAdd(AchievementType.kill_pear_100, 1);
                    break;
                case "monster_whatmelon":
                case "monster_whatmelonMelee":
                    MakeAchievementProgressAdd(AchievementType.kill_melon_100, 1);
                    break;
            }
            switch (e.creature.key)
            {
                case "monster_melonTowser":
                    MakeAchievement(AchievementType.kill_boss_towser);
                    break;
                case "monster_angryCactus":
                    MakeAchievement(AchievementType.kill_boss_cactus);
                    break;
                case "monster_cakebase":
                    MakeAchievement(AchievementType.kill_boss_cake);
                    break;
                case "monster_bbSpider":
                    MakeAchievement(AchievementType.kill_boss_spider);
                    break;
                case "monster_pearGod":
                    MakeAchievement(AchievementType.kill_boss_pearGod);
                    break;
                case "monster_treeMom":
                    MakeAchievement(AchievementType.kill_boss_treeMom);
                    break;
                case "monster_drameLin":
                    MakeAchievement(AchievementType.kill_boss_drameLin);
                    break;
                case "monster_durianKing":
                    MakeAchievement(AchievementType.kill_boss_durian);
                    break;
                case "monster_bananaGhost":
                    MakeAchievement(AchievementType.kill_boss_ghost);
                    break;
                case "monster_hydraViper":
                    MakeAchievement(AchievementType.kill_boss_threeSnake);
                    break;
            }
        }
        void OnGameOver(GameOverEvent e)
        {
            // Each game over re-sends the first-death unlock and adds one to the ten-deaths
            // counter.
            MakeAchievement(AchievementType.dead_first_time);
            MakeAchievementProgressAdd(AchievementType.dead_10_times, 1);
        }
        void OnGameClear(GameFinishEvent e)
        {
            // Boss-rush clears are skipped entirely, including the character, duo and money checks
            // below.
            if (e.isBossRush)
            {
                return;
            }
            if (e.IsHardMode)
            {
                // The hard-mode thresholds are cumulative: degree 7 unlocks the 3 and 6
                // achievements but not the 10 one. A hard clear never unlocks clear_normal_mode.
                if (e.hardModeDegree >= 3) MakeAchievement(AchievementType.clear_hard_mode_3);
                if (e.hardModeDegree >= 6) MakeAchievement(AchievementType.clear_hard_mode_6);
                if (e.hardModeDegree >= 10) MakeAchievement(AchievementType.clear_hard_mode_10);
            }
            else
            {
                MakeAchievement(AchievementType.clear_normal_mode);
            }
            // Each character in the finishing team unlocks its own clear achievement. Characters
            // not listed in the switch are ignored.
            foreach (Character c in e.characters)
            {
                switch (c)
                {
                    case Character.player_alpha:
                        MakeAchievement(AchievementType.clear_alpha);
                        break;
                    case Character.player_ponpon:
                        MakeAchievement(AchievementType.clear_ponpon);
                        break;
                    case Character.player_tokoroa:
                        MakeAchievement(AchievementType.clear_tokoroa);
                        break;
                    case Character.player_emy:
                        MakeAchievement(AchievementType.clear_emy);
                        break;
                    case Character.player_pandaa:
                        MakeAchievement(AchievementType.clear_pandaa);
                        break;
                    case Character.player_appleMan:
                        MakeAchievement(AchievementType.clear_appleMan);
                        break;
                    case Character.player_hunter:
                        MakeAchievement(AchievementType.clear_hunter);
                        break;
                    case Character.player_mirai:
                        MakeAchievement(AchievementType.clear_mirai);
                        break;
                    case Character.player_boborot:
                        MakeAchievement(AchievementType.clear_boborot);
                        break;
                }
            }
            // Only a team of exactly two counts.
            if (e.teamSize == 2)
            {
                MakeAchievement(AchievementType.clear_duo);
            }
            float damageRatio=0; int chestOpened=0;int secretAreaOpened=0;int coin=0;
            // GetOnceData fills these locals through ref parameters, and only coin is used below.
            GameManager.GetManager<StatisticManager>().GetOnceData(ref damageRatio, ref chestOpened, ref coin, ref secretAreaOpened);

            var players = GameManager.GetManager<LogicManager>().GetPlayers();
            int totalCoin = 0;
            // Sums Coin only for entries whose creature is the local ClientManager player, so
            // teammates' coins are left out.
            foreach (var p in players)
            {
                if (p.creature == ClientManager.Instance.player)
                {
                    totalCoin += p.creature.Coin;
                }
            }
            // Example: if coin is 500, holding 500 or more unlocks keep_all_money and holding 499
            // does not.
            if (totalCoin >= coin)
            {
                MakeAchievement(AchievementType.keep_all_money);
            }
        }
        void OnPlayerLootGold(PlayerLootGoldEvent e)
        {
            // Gold whose event marks it as coming from a player is not counted. Any other loot
            // adds its amount to the counter.
            if (e.isFromPlayer == false)
            {
                MakeAchievementProgressAdd(AchievementType.loot_money_10000, (uint)e.gold);
            }
        }
        void OnRevivePartnerEvent(RevivePartnerEvent e)
        {
            MakeAchievementProgressAdd(AchievementType.dead_medic_master, 1);
        }
        void OnLootRandomChest(LootRandomChestEvent e)
        {
            MakeAchievementProgressAdd(AchievementType.loot_random_chest, 1);
        }
        void OnUnloackItem(UnlockItemEvent e)
        {
            // Progress is set to the current unlock counts rather than incremented. Both weapon
            // achievements receive the same weapon count, so with 50 weapons unlocked each one is
            // set to 50.
            var dataMgr = GameManager.GetManager<DataManager>();
            MakeAchievementProgressTo(AchievementType.unlock_weapon_40, (uint)dataMgr.GetManualWeaponUnlockCount());
            MakeAchievementProgressTo(AchievementType.unlock_weapon_80, (uint)dataMgr.GetManualWeaponUnlockCount());
            MakeAchievementProgressTo(AchievementType.unlock_enemy_all, (uint)dataMgr.GetManualCreatureUnlockCount());
        }
    }
}
