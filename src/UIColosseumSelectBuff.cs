/*
 * Lets each player in turn choose one buff. Every button gets a random colosseum buff and the
 * SelectDone callback, each pick adds the buff to the current player's creature and rerolls for
 * the next player, and once all players have chosen the screen disables itself. In single-player
 * the game is paused while the screen is open.
 */
using System.Collections.Generic;
using NorbeVex;
using UnityEngine;

public class UIColosseumSelectBuff : UIBase
{
    public ColosseumSelectButton[] selectButtons;

    private int playerIndex=0;

    protected override void OnEnable()
    {
        base.OnEnable();
        // Selection always starts again with the first player whenever the screen is enabled.
        playerIndex = 0;
        NextSelect();
        if (JRNetworkManager.Instance.IsSinglePlayer)
        {
            GameManager.GetManager<LogicManager>().PauseGame("UIColosseumSelectBuff");
        }
    }
    
    protected override void OnDisable()
    {
        base.OnDisable();
        if (JRNetworkManager.Instance.IsSinglePlayer)
        {
            GameManager.GetManager<LogicManager>().ResumeGame("UIColosseumSelectBuff");
        }
    }
    
    private void NextSelect()
    {
        Config config = GameManager.GetManager<DataManager>().config;
        foreach (ColosseumSelectButton button in selectButtons)
        {
            // Each button draws independently, so two buttons can offer the same buff.
            button.Setup(config.ColosseumBuff[Random.Range(0, config.ColosseumBuff.Count)], SelectDone);
        }
    }

    private void SelectDone(Buff buff)
    {
        List<SCPlayer> players = GameManager.GetManager<LogicManager>().GetPlayers();
        players[playerIndex].creature.AddBuff(buff);
        playerIndex++;
        if (playerIndex < players.Count)
        {
            NextSelect();
        }
        else
        {
            // Disabling runs OnDisable, which pops the screen and resumes a single-player game.
            gameObject.SetActive(false);
        }
        
    }
}
