namespace NorbeVex
{
    /// <summary>
    /// Raised when the last room task ends and the exits of the current room open again.
    /// </summary>
    public class UnlockRoomEvent : Event
    {
    }
}
