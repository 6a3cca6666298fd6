namespace NorbeVex
{
    /// <summary>
    /// Raised when a compendium entry (weapon or enemy) is unlocked.
    /// </summary>
    public class UnlockItemEvent : Event
    {
    }
}
