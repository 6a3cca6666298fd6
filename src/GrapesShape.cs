/// <summary>
/// Four grape shapes, implicitly numbered 0 to 3 in declaration order.
/// </summary>
public enum GrapesShape
{
    Normal,
    Square,
    Snake,
    Ball
}
