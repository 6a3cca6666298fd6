namespace NorbeVex
{
    /// <summary>
    /// Raised when the player moves to another room or a room's state changes.
    /// </summary>
    public class MapUpdateEvent : Event
    {
        public LevelMap map;
        public RoomNode currentRoom;

        public MapUpdateEvent(LevelMap map, RoomNode currentRoom)
        {
            this.map = map;
            this.currentRoom = currentRoom;
        }
    }
}
