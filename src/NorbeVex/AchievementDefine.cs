namespace NorbeVex
{
    /// <summary>
    /// A row of the Achievement table. Progress 0 is a plain achievement; above 0 it counts the Stats value up to Progress.
    /// </summary>
    public class AchievementDefine
    {
        public AchievementType AchievementType;
        public int Progress;
        public string Stats;
    }
}
