/*
 * On each enable, makes stoneMan react to an interaction by the first player's creature; nothing
 * happens if there are no players.
 */
using NorbeVex;
using UnityEngine;

public class TimelineHardModeOpen : MonoBehaviour
{
    public HardModeStoneMan stoneMan;

    private void OnEnable()
    {
        var players = GameManager.GetManager<LogicManager>().GetPlayers();
        if (players.Count > 0)
        {
            stoneMan.OnInteraction(players[0].creature);
        }
    }
}
