namespace NorbeVex
{
    /// <summary>
    /// The element of a hit; sent as a packed int.
    /// </summary>
    public enum DamageAttribute
    {
        Normal,
        Fire,
        Ice,
        Poison,
        Magic,
        True,
    }
}
