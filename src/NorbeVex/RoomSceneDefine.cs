namespace NorbeVex
{
    /// <summary>
    /// A row of the RoomScene table: a scene that can be used for rooms of one type in one level.
    /// </summary>
    public class RoomSceneDefine
    {
        public LevelCategory Level;
        public RoomCategory Room;
        public string Key;
    }
}
