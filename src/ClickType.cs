/// <summary>
/// Two click kinds, implicitly numbered 0 and 1 in declaration order.
/// </summary>
public enum ClickType
{
    DragEnd,
    DoubleClick
}
