namespace NorbeVex
{
    /// <summary>
    /// 事件
    /// </summary>
    public class Event
    {
        /// <summary>
        /// Base type for events raised through EventDispatcher.
        /// </summary>
        public Event()
        {
        }
    }
}
