/*
 * Event carrying a gold pickup amount and whether it came from a player.
 */
using NorbeVex;

public class PlayerLootGoldEvent : Event
{
    public int gold;
    public bool isFromPlayer;

    public PlayerLootGoldEvent(int gold, bool isFromPlayer)
    {
        this.gold = gold;
        this.isFromPlayer = isFromPlayer;
    }
}
