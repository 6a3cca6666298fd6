/// <summary>
/// Spine track indices used by name. ExtraTop lies above every track the creatures play on, so
/// what plays there is drawn over the rest.
/// </summary>
public static class Layer
{
    public const int ExtraTop = 6;
}
