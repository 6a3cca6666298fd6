namespace NorbeVex
{
    /// <summary>
    /// Enemy rank in the config table; leaders and bosses unlock their compendium entry sooner.
    /// </summary>
    public enum EnemyCategory
    {
        Normal,
        Leader,
        Boss,
    }
}
