/// <summary>
/// Faction groups named by role: the player's allies are the Player faction.
/// </summary>
public static class FactionType
{
    public const Faction Ally = Faction.Player;
}
