namespace NorbeVex
{
    /// <summary>
    /// Asks the UI to hide itself (true) or show itself again (false).
    /// </summary>
    public class UITestHideEvent : Event
    {
        public bool isHide;

        public UITestHideEvent(bool isHide)
        {
            this.isHide = isHide;
        }
    }
}
