namespace NorbeVex
{
    /// <summary>
    /// Raised when a room task locks every exit of the current room.
    /// </summary>
    public class LockRoomEvent : Event
    {
    }
}
