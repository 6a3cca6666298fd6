namespace NorbeVex
{
    /// <summary>
    /// Room types of a level map. Used as an index into per-type lists, so values stay below 17.
    /// </summary>
    public enum RoomCategory
    {
        Unknown,
        Normal,
        Battle,
        HardBattle,
        Common,
        Elite,
        Boss,
        Chest,
        NPC,
        Shop,
        Pet,
        Rest,
        Train,
        MonumentTime,
        MonumentShop,
        EliminateEnemy,
    }
}
