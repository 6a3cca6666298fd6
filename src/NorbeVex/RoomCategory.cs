namespace NorbeVex
{
    /// <summary>
    /// Room types of a level map. Used as an index into per-type lists, so values stay below 17.
    /// Common comes first: it is the type the main path's fight rooms keep, as the generator gives
    /// them none, and the rooms whose waves follow their EnemySpawnNumber.
    /// </summary>
    public enum RoomCategory
    {
        Common,
        Unknown,
        Normal,
        Battle,
        HardBattle,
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
