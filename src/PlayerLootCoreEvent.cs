/*
 * Event carrying the amount of core a player picked up.
 */
using NorbeVex;

public class PlayerLootCoreEvent : Event
{
    public int core;

    public PlayerLootCoreEvent(int core)
    {
        this.core = core;
    }
}
