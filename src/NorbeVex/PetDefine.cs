namespace NorbeVex
{
    /// <summary>
    /// A row of the Pet table.
    /// </summary>
    public class PetDefine
    {
        public int ID;
        public string Key;
        public string Prefab;
        public bool CanLoot;
    }
}
