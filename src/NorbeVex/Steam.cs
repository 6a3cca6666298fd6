using UnityEngine;
using Steamworks;

namespace NorbeVex
{
    /// <summary>
    /// Steam平台SDK。
    /// </summary>
    public class Steam
    {
        #region Callback

        private CGameID m_GameID;
        /// <summary>
        /// True once the stats request has been sent. A false result from the request leaves it
        /// unset, so Update asks again.
        /// </summary>
        private bool m_bRequestedStats;
        /// <summary>
        /// Stays false until a successful UserStatsReceived callback for this game arrives. Until
        /// then reads return false and writes are dropped.
        /// </summary>
        private bool m_bStatsValid;
        /// <summary>
        /// A dirty flag. Writes only mark stats for sending, and Update sends them on a later
        /// frame.
        /// </summary>
        private bool m_bStoreStats;

        protected Callback<UserStatsReceived_t> m_UserStatsReceived;
        protected Callback<UserStatsStored_t> m_UserStatsStored;
        protected Callback<UserAchievementStored_t> m_UserAchievementStored;

        #endregion

        /// <summary>
        /// Steam初始化。
        /// </summary>
        public void Init()
        {
            // Without an initialized Steam client no callbacks are registered, and every later
            // call returns early or fails.
            if (!SteamManager.Initialized)
            {
                return;
            }
            // cache the GameID for use in the Callbacks
            m_GameID = new CGameID(SteamUtils.GetAppID());
            // The callback objects are kept in fields so they stay alive and keep receiving
            // results.
            m_UserStatsReceived = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
            m_UserStatsStored = Callback<UserStatsStored_t>.Create(OnUserStatsStored);
            m_UserAchievementStored = Callback<UserAchievementStored_t>.Create(OnAchievementStored);

            m_bRequestedStats = false;
            m_bStatsValid = false;
        }

        /// <summary>
        /// Steam的Update方法。
        /// </summary>
        public void Update()
        {
            if (!SteamManager.Initialized)
            {
                return;
            }

            if (!m_bRequestedStats)
            {
                // Is Steam Loaded? if no, Can't get stats, done
                if (!SteamManager.Initialized)
                {
                    // This branch cannot run, because the same condition has already returned at
                    // the top of Update.
                    m_bRequestedStats = true;
                    return;
                }

                // If yes, request our stats
                bool bSuccess = SteamUserStats.RequestCurrentStats();

                // This function should only return false if we weren't logged in, and we already checked that.
                // But handle it being false again anyway, just ask again later.
                m_bRequestedStats = bSuccess;
            }

            // StoreStats is held back until stats have loaded, so a pending write survives until
            // then.
            if (!m_bStatsValid)
            {
                return;
            }

            if (m_bStoreStats)
            {
                bool bSuccess = SteamUserStats.StoreStats();

                // If this failed, we never sent anything to the server, try
                // again later.
                m_bStoreStats = !bSuccess;
            }
        }

        /// <summary>
        /// 获取成就是不是已经获得。
        /// </summary>
        public bool GetAchievement(string achievement)
        {
            if (!m_bStatsValid)
            {
                return false;
            }
            bool ret;
            // On a failed lookup ret is false, so the achievement reads as not unlocked.
            if (!SteamUserStats.GetAchievement(achievement, out ret))
            {
                Debug.LogWarning("Failed to get Achievement: " + achievement);
            }

            return ret;
        }

        /// <summary>
        /// 获得成就进度。
        /// </summary>
        public int GetAchievementProgress(string achievement)
        {
            // Unlike the other methods, this reads the stat even before stats have loaded, and
            // logs a warning if the read fails.
            int ret = 0;
            string stat = SteamStats.GetAchievementStats(achievement);
            if (!SteamUserStats.GetStat(stat, out ret))
            {
                Debug.LogWarning("Failed to get Stats: " + stat);
            }
            return ret;
        }

        /// <summary>
        /// 设定成就为达成。
        /// </summary>
        public void MakeAchievement(string achievement)
        {
            if (!m_bStatsValid)
            {
                return;
            }
            bool ret;
            if (!SteamUserStats.GetAchievement(achievement, out ret))
            {
                Debug.LogWarning("Failed to get Achievement: " + achievement);
            }
            // Unlocked achievements are skipped, so a repeat call does not queue another store.
            if (ret)
            {
                return;
            }

            SteamUserStats.SetAchievement(achievement);
            m_bStoreStats = true;
        }

        /// <summary>
        /// 设定成就进度，并且达到进度后自动生成成就（进度+1）。
        /// </summary>
        public void MakeAchievementProgressAdd(string achievement, int increaseValue = 1)
        {
            if (!m_bStatsValid)
            {
                return;
            }
            bool ret;
            if (!SteamUserStats.GetAchievement(achievement, out ret))
            {
                Debug.LogWarning("Failed to get Achievement: " + achievement);
            }
            // Once the achievement is unlocked, its progress stat is no longer changed.
            if (ret)
            {
                return;
            }

            int oldValue = 0;
            string stat = SteamStats.GetAchievementStats(achievement);
            if (!SteamUserStats.GetStat(stat, out oldValue))
            {
                Debug.LogWarning("Failed to get Stats: " + stat);
            }
            // A failed stat read leaves oldValue at 0, so the stat is written back as just
            // increaseValue.
            int newValue = oldValue + increaseValue;

            SteamUserStats.SetStat(stat, newValue);
            if (SteamStats.IsAchievementProgressDone(achievement, newValue))
            {
                // The unlock is set in the same batch as the stat, and both are sent by the next
                // StoreStats.
                SteamUserStats.SetAchievement(achievement);
            }
            m_bStoreStats = true;
        }

        /// <summary>
        /// 设定成就进度，并且达到进度后自动生成成就（进度设定为目标进度）。
        /// </summary>
        public void MakeAchievementProgressTo(string achievement, int targetValue)
        {
            if (!m_bStatsValid)
            {
                return;
            }
            bool ret;
            if (!SteamUserStats.GetAchievement(achievement, out ret))
            {
                Debug.LogWarning("Failed to get Achievement: " + achievement);
            }
            if (ret)
            {
                return;
            }

            int nowValue = 0;
            string stat = SteamStats.GetAchievementStats(achievement);
            if (!SteamUserStats.GetStat(stat, out nowValue))
            {
                Debug.LogWarning("Failed to get Stats: " + stat);
            }
            // Progress never moves down. A stored 7 with a target of 5 stays 7.
            int newValue = nowValue > targetValue ? nowValue : targetValue;

            SteamUserStats.SetStat(stat, newValue);
            if (SteamStats.IsAchievementProgressDone(achievement, newValue))
            {
                SteamUserStats.SetAchievement(achievement);
            }
            m_bStoreStats = true;
        }

        /// <summary>
        /// 重设所有成就。
        /// </summary>
        public void ResetAllAchievement()
        {
            // Passing true clears achievements as well as stats. Nothing here marks the change for
            // a StoreStats call.
            SteamUserStats.ResetAllStats(true);
        }

        /// <summary>
        /// 获取Steam信息。
        /// </summary>
        private void OnUserStatsReceived(UserStatsReceived_t pCallback)
        {
            if (!SteamManager.Initialized)
            {
                return;
            }

            // we may get callbacks for other games' stats arriving, ignore them
            if ((ulong)m_GameID == pCallback.m_nGameID)
            {
                if (EResult.k_EResultOK == pCallback.m_eResult)
                {
                    Debug.Log("Received stats and achievements from Steam\n");
                    m_bStatsValid = true;
                }
                else
                {
                    Debug.Log("RequestStats - failed, " + pCallback.m_eResult);
                }
            }
        }

        /// <summary>
        /// Stats储存结束。
        /// </summary>
        private void OnUserStatsStored(UserStatsStored_t pCallback)
        {
            // we may get callbacks for other games' stats arriving, ignore them
            if ((ulong)m_GameID == pCallback.m_nGameID)
            {
                if (EResult.k_EResultOK == pCallback.m_eResult)
                {
                    Debug.Log("StoreStats - success");
                }
                else if (EResult.k_EResultInvalidParam == pCallback.m_eResult)
                {
                    // Some failed to validate
                    // In this sample we always invalidate our stats and achievements
                    // if they failed to validate, this can cause a cycle if we
                    // tried increasing the stats each time.
                    // Normally you might not be so drastic.
                    Debug.Log("StoreStats - some failed to validate");
                    // When validation fails, a success result is passed in by hand. That only sets
                    // m_bStatsValid again and does not request fresh stats.
                    UserStatsReceived_t callback = new UserStatsReceived_t();
                    callback.m_eResult = EResult.k_EResultOK;
                    callback.m_nGameID = (ulong)m_GameID;
                    OnUserStatsReceived(callback);
                }
                else
                {
                    Debug.Log("StoreStats - failed, " + pCallback.m_eResult);
                }
            }
        }

        /// <summary>
        /// 成就取得
        /// </summary>
        private void OnAchievementStored(UserAchievementStored_t pCallback)
        {
            // we may get callbacks for other games' stats arriving, ignore them
            if ((ulong)m_GameID == pCallback.m_nGameID)
            {
                // A max progress of 0 marks a full unlock. Any other value is a progress
                // notification.
                if (0 == pCallback.m_nMaxProgress)
                {
                    Debug.Log("Achievement '" + pCallback.m_rgchAchievementName + "' unlocked!");
                }
                else
                {
                    Debug.Log("Achievement '" + pCallback.m_rgchAchievementName +
                            "' progress callback, (" + pCallback.m_nCurProgress + "," +
                            pCallback.m_nMaxProgress + ")");
                }
            }
        }
    }
}
