namespace NorbeVex
{
    /// <summary>
    /// A row of the Enemy table.
    /// </summary>
    public class EnemyDefine
    {
        public int ID;
        public string Key;
        public string Prefab;
        public float HP;
        public int DropCoin;
        public EnemyCategory EnemyCategory;
    }
}
