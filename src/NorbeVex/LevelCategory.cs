namespace NorbeVex
{
    /// <summary>
    /// The levels of a run, in play order after the Basement. Saved as an int.
    /// </summary>
    public enum LevelCategory
    {
        Basement,
        Forest,
        Desert,
        SnowWorld,
        Mushroom,
        Final,
    }
}
