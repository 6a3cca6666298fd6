namespace NorbeVex
{
    /// <summary>
    /// A row of the BossRush table: a boss's max HP in Boss Rush.
    /// </summary>
    public class BossRushDefine
    {
        public string Key;
        public float HP;
    }
}
