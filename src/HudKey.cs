/// <summary>
/// Five HudKey values, implicitly numbered 0 to 4 in declaration order.
/// </summary>
public enum HudKey
{
    Move,
    Attack,
    Skill,
    Dodge,
    Weapon
}
