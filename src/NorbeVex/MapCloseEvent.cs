namespace NorbeVex
{
    /// <summary>
    /// Raised when a run ends, so the map window closes.
    /// </summary>
    public class MapCloseEvent : Event
    {
    }
}
