namespace NorbeVex
{
    /// <summary>
    /// Raised when the level map changes as a whole (a new floor, a revealed map), so the map is
    /// drawn again from scratch.
    /// </summary>
    public class MapRepaintEvent : Event
    {
        public LevelMap map;
        public MonumentTimeTask task;

        public MapRepaintEvent(LevelMap map, MonumentTimeTask task)
        {
            this.map = map;
            this.task = task;
        }
    }
}
