/// <summary>
/// Four price kinds, implicitly numbered 0 to 3 in declaration order.
/// </summary>
public enum PriceType
{
    Coin,
    Core,
    Hp,
    MaxHp
}
