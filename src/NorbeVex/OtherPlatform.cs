/*
 * Keeps achievement unlock flags and progress counts in NorbeVexPlayerPrefs for builds that do not
 * use Steam. Each key is made by prefixing the achievement name. The progress methods save the new
 * count, then look up that achievement's target in the config and unlock it once the count reaches
 * the target. Unlocking shows a tip before saving the flag.
 */
using UnityEngine;
using NorbeVex.UI;

namespace NorbeVex
{
    /// <summary>
    /// 其他平台SDK。<br/>
    /// 主要处理非Steam平台的功能。
    /// </summary>
    public class OtherPlatform
    {
        /// <summary>
        /// 获取成就是不是已经获得。
        /// </summary>
        public bool GetAchievement(string achievementName)
        {
            return NorbeVexPlayerPrefs.GetBool(ACHIEVEMENT_DATA + achievementName, false);
        }

        /// <summary>
        /// 获得成就进度。
        /// </summary>
        public int GetAchievementProgress(string achievementName)
        {
            return NorbeVexPlayerPrefs.GetInt(ACHIEVEMENT_DATA_PROGRASS + achievementName, 0);
        }

        /// <summary>
        /// 设定成就为达成。
        /// </summary>
        public void MakeAchievement(string achievementName)
        {
            // Only the first unlock opens the tip, so later calls for an unlocked achievement do
            // nothing.
            if (!GetAchievement(achievementName))
            {
                UIManager uiManager = GameManager.GetManager<UIManager>();
                uiManager.OpenUnlockManualTip(achievementName);

                NorbeVexPlayerPrefs.SetBool(ACHIEVEMENT_DATA + achievementName, true);
            }
        }

        /// <summary>
        /// 设定成就进度，并且达到进度后自动生成成就（进度+1）。
        /// </summary>
        public void MakeAchievementProgressAdd(string achievementName, int increaseValue = 1)
        {
            int oldValue = NorbeVexPlayerPrefs.GetInt(ACHIEVEMENT_DATA_PROGRASS + achievementName, 0);
            // For example, a stored 3 plus the default 1 gives 4, which is saved even when it
            // falls short of a target of 5. The next call reaches 5 and unlocks.
            int newValue = oldValue + increaseValue;
            NorbeVexPlayerPrefs.SetInt(ACHIEVEMENT_DATA_PROGRASS + achievementName, newValue);

            // The config entry is matched where the string form of AchievementType equals the name
            // passed in.
            var achievementData = GameManager.GetManager<DataManager>().config.Achievement.Find(x => x.AchievementType.ToString() == achievementName);
            if (newValue >= achievementData.Progress)
            {
                MakeAchievement(achievementName);
            }
        }

        /// <summary>
        /// 设定成就进度，并且达到进度后自动生成成就（进度设定为目标进度）。
        /// </summary>
        public void MakeAchievementProgressTo(string achievementName, int targetValue)
        {
            int nowValue = NorbeVexPlayerPrefs.GetInt(ACHIEVEMENT_DATA_PROGRASS + achievementName, 0);
            // Progress never goes down: a stored 7 with a target value of 4 stays 7.
            int newValue = nowValue > targetValue ? nowValue : targetValue;
            NorbeVexPlayerPrefs.SetInt(ACHIEVEMENT_DATA_PROGRASS + achievementName, newValue);

            var achievementData = GameManager.GetManager<DataManager>().config.Achievement.Find(x => x.AchievementType.ToString() == achievementName);
            if (newValue >= achievementData.Progress)
            {
                MakeAchievement(achievementName);
            }
        }

        /// <summary>
        /// 重设所有成就。
        /// </summary>
        public void ResetAllAchievement()
        {
            // Only achievements listed in the config are reset, and a progress key is written only
            // for entries whose Progress is not 0.
            foreach (var achievement in GameManager.GetManager<DataManager>().config.Achievement.ToArray())
            {
                NorbeVexPlayerPrefs.SetBool(ACHIEVEMENT_DATA + achievement.AchievementType.ToString(), false);

                if (achievement.Progress != 0)
                {
                    NorbeVexPlayerPrefs.SetInt(ACHIEVEMENT_DATA_PROGRASS + achievement.AchievementType.ToString(), 0);
                }
            }
        }

        /// <summary>
        /// Key prefixes are joined directly to the achievement name with no separator.
        /// </summary>
        private readonly string ACHIEVEMENT_DATA = "ACHIEVEMENT_DATA";
        private readonly string ACHIEVEMENT_DATA_PROGRASS = "ACHIEVEMENT_DATA_PROGRASS";
    }
}
