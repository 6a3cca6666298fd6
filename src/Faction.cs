/// <summary>
/// Defines three faction values; None is an alias of Neutral at 0, so the two compare equal.
/// </summary>
public enum Faction
{
    Neutral = 0,
    Player  = 1,
    Monster = 2,
    None    = Neutral
}
