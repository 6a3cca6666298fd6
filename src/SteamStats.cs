/*
 * Finds an achievement definition in the loaded config by comparing the string form of its type
 * with the given name. It then returns either that definition's Stats or whether a count has
 * reached its Progress target.
 */
using NorbeVex;
public class SteamStats{
    public static string GetAchievementStats(string achievement){
        return GameManager.GetManager<DataManager>().config.Achievement.Find(x=> x.AchievementType.ToString() == achievement).Stats;
    }

    public static bool IsAchievementProgressDone(string achievement, int current){
        AchievementDefine data = GameManager.GetManager<DataManager>().config.Achievement.Find(x=> x.AchievementType.ToString() == achievement);
        // Uses >=, so reaching the target exactly counts as done; for example, 5 of 5 is done.
        return current >= data.Progress;
    }
}
