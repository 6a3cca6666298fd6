/// <summary>
/// Damage categories with explicit values; Unknown is 0, so an unset field reads as Unknown.
/// </summary>
public enum DamageCategory
{
    Unknown = 0,
    Range   = 1,
    Melee   = 2,
    AOE     = 3
}
