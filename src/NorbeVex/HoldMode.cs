namespace NorbeVex
{
    /// <summary>
    /// How a creature holds its weapon; the name is part of animation names.
    /// </summary>
    public enum HoldMode
    {
        onehand,
        twohands,
        head,
        body,
    }
}
