namespace NorbeVex
{
    /// <summary>
    /// A row of the Item table.
    /// </summary>
    public class ItemDefine
    {
        public int ID;
        public string Key;
        public string Prefab;
    }
}
