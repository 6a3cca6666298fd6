using NorbeVex;

/// <summary>
/// Pause menu opened by the Menu button during a run: continue, restart the run, go back to the
/// Basement, save and quit to the Basement, or open the settings. A single-player game stays paused
/// while the menu is open; in a networked game play goes on under it.
/// </summary>
public class UIPause : UIMenu
{
    protected override void OnEnable()
    {
        base.OnEnable();
        if (JRNetworkManager.Instance.IsSinglePlayer)
        {
            GameManager.GetManager<LogicManager>().PauseGame("UIPause");
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        // Resuming under a key that was never set changes nothing, so this is safe after a
        // networked open too.
        GameManager.GetManager<LogicManager>().ResumeGame("UIPause");
    }

    /// <summary>
    /// Indices match the button order: 0 continue, 1 restart, 2 back to the Basement, 3 save and
    /// quit, 4 settings.
    /// </summary>
    public override void OnButtonClick(int index)
    {
        switch (index)
        {
            case 0:
                MenuOff();
                break;
            case 1:
                RestartGame();
                break;
            case 2:
                BackToBasement();
                break;
            case 3:
                SaveAndQuit();
                break;
            case 4:
                GameManager.GetManager<UIManager>().OpenUIWindow(GlobalConstant.KeyUISetting);
                break;
        }
    }

    /// <summary>
    /// Cancel closes the menu and play goes on.
    /// </summary>
    public override void OnUICancel()
    {
        base.OnUICancel();
        if (Interactable)
        {
            MenuOff();
        }
    }

    /// <summary>
    /// The menu is closed first, so the game is resumed before the run is reloaded.
    /// </summary>
    public void RestartGame()
    {
        gameObject.SetActive(false);
        if (Mirror.NetworkClient.active)
        {
            ClientManager.Instance.CmdRestart();
        }
        else
        {
            GameManager.GetManager<LogicManager>().RestartGame();
        }
    }

    public void BackToBasement()
    {
        gameObject.SetActive(false);
        if (Mirror.NetworkClient.active)
        {
            ClientManager.Instance.CmdBackToBasement();
        }
        else
        {
            GameManager.GetManager<LogicManager>().BackToBasement();
        }
    }

    /// <summary>
    /// Ends the run without a game over and goes back to the Basement; the round saved at the last
    /// room exit is written, so the home menu can continue it.
    /// </summary>
    public void SaveAndQuit()
    {
        gameObject.SetActive(false);
        if (Mirror.NetworkClient.active)
        {
            ClientManager.Instance.CmdGameSuspend();
        }
        else
        {
            GameManager.GetManager<LogicManager>().GameSuspend();
        }
    }
}
