namespace NorbeVex
{
    /// <summary>
    /// Playable characters. Saved and sent as an int, so values keep their order; unknown is no character.
    /// </summary>
    public enum Character
    {
        unknown,
        player_alpha,
        player_ponpon,
        player_tokoroa,
        player_emy,
        player_pandaa,
        player_appleMan,
        player_hunter,
        player_mirai,
        player_boborot,
        player_lily,
        bagDuck,
        starry,
    }
}
