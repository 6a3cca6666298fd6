/*
 * Runs the home menu. Enabling it subscribes to PlayerSelectionStartEvent and shows the continue
 * entry (button 0) only when a saved round exists. It also shows the age-tip and account buttons
 * only while the SDK is active. OnButtonClick maps indices 0–4 to continue, single, multiplayer,
 * settings and exit. Starting a new game while a round exists asks first, and the confirm callback
 * starts the game before deleting the round. Starting single mode raises
 * PlayerSelectionStartEvent, which this same menu handles by hiding itself.
 */
using UnityEngine;
using UnityEngine.UI;
using NorbeVex;

public class UIHomeMenu : UIMenu
{
    public Button ageTipButton;
    public Button accountCenterButton;

    public override void Init()
    {
        base.Init();
        // Registered in Init and removed in OnDestroy, so this listener lasts for the object's
        // whole lifetime rather than only while it is enabled.
        EventDispatcher.Instance.AddListener<UITestHideEvent>(OnUITestHide);
        ageTipButton.onClick.AddListener(OpenAgeTipWindow);
        accountCenterButton.onClick.AddListener(XDSDKManager.Instance.OpenUserCenter);
    }

    /// <summary>
    /// Stays set after the first enable, so Login runs at most once per component instance even if
    /// the menu is shown many times.
    /// </summary>
    bool isAlreadyIDCheck;
    protected override void OnEnable()
    {
        base.OnEnable();
        EventDispatcher.Instance.AddListener<PlayerSelectionStartEvent>(OnPlayerSelectionStart);

        // Button 0 is the continue entry, so it is added or removed to match whether a saved round
        // exists.
        if (GameManager.GetManager<DataManager>().IsRoundExist)
        {
            AddButton(0);
        }
        else
        {
            RemoveButton(0);
        }

        if(XDSDKManager.Instance.IsActive)
        {
            ageTipButton.gameObject.SetActive(true);
            accountCenterButton.gameObject.SetActive(true);
        }
        else
        {
            ageTipButton.gameObject.SetActive(false);
            accountCenterButton.gameObject.SetActive(false);
        }

        if(!isAlreadyIDCheck)
        {
            XDSDKManager.Instance.Login();
            isAlreadyIDCheck = true;
        }
    }

    /// <summary>
    /// Pairs with the subscription in OnEnable, so a hidden menu does not react to selection
    /// starting.
    /// </summary>
    protected override void OnDisable()
    {
        base.OnDisable();
        EventDispatcher.Instance.RemoveListener<PlayerSelectionStartEvent>(OnPlayerSelectionStart);
    }

    void OnDestroy()
    {
        EventDispatcher.Instance.RemoveListener<UITestHideEvent>(OnUITestHide);
    }
    
    public override void OnButtonClick(int index)
    {
        switch (index)
        {
            case 0:
                LoadRound();
                break;
            case 1:
                StartSingleMode();
                break;
            case 2:
                ShowMultiPlayerMenu();
                break;
            case 3:
                ShowSetting();
                break;
            case 4:
                ExitGame();
                break;
        }
    }

    /// <summary>
    /// Cancel on the home menu always leads to the exit confirmation.
    /// </summary>
    public override void OnUICancel()
    {
        base.OnUICancel();
        AskExitGame();
    }

    /// <summary>
    /// If loading fails, the continue entry is removed and the menu is turned back on, so the
    /// player cannot retry a round that will not load.
    /// </summary>
    public void LoadRound()
    {
        if (GameManager.GetManager<DataManager>().LoadRound())
        {
            gameObject.SetActive(false);
        }
        else  // 存档损坏丢失等等
        {
            RemoveButton(0);
            MenuOn();
        }
    }

    public void StartSingleMode()
    {
        DataManager dm = GameManager.GetManager<DataManager>();
        UIManager um = GameManager.GetManager<UIManager>();

        if (dm.IsRoundExist)
        {
            // 询问是否删除进度
            um.OpenPopupWindow("menu_label_confirmDeleteRound", null, () => { CertainStartSingleMode(); dm.DeleteRound(); }, GlobalConstant.PopupWindow.YES_NO);
        }
        else
        {
            CertainStartSingleMode();
        }
    }

    /// <summary>
    /// Sets a local team of one, gives every controller to player 0 and raises the event that
    /// starts player selection. This menu's own OnPlayerSelectionStart then hides it.
    /// </summary>
    void CertainStartSingleMode()
    {
        GameManager.GetManager<LogicManager>().localTeamSize = 1;
        GlobalFunction.AddAllControllerToPlayer(Rewired.ReInput.players.GetPlayer(0));
        EventDispatcher.Instance.Raise(new PlayerSelectionStartEvent());
    }
    
    public void ShowMultiPlayerMenu()
    {
        DataManager dm = GameManager.GetManager<DataManager>();
        UIManager um = GameManager.GetManager<UIManager>();

        if (dm.IsRoundExist)
        {
            // 询问是否删除进度
            um.OpenPopupWindow("menu_label_confirmDeleteRound", null, () => { CertainShowMultiPlayerMenu();dm.DeleteRound(); }, GlobalConstant.PopupWindow.YES_NO);
        }
        else
        {
            CertainShowMultiPlayerMenu();
        }
    }

    void CertainShowMultiPlayerMenu()
    {
        GameManager.GetManager<UIManager>().OpenUIWindow(GlobalConstant.KeyUIMultiplayMode);
    }

    /// <summary>
    /// Sets a local team of two and opens the local multiplayer window. Player selection starts
    /// from there, not from here.
    /// </summary>
    public void OnPlayLocalGame()
    {
        GameManager.GetManager<LogicManager>().localTeamSize = 2;
        GameManager.GetManager<UIManager>().OpenUIWindow(GlobalConstant.KeyUILocalMultiplay);
    }

    /// <summary>
    /// Uses a single local player with all controllers. The menu is deactivated only in the scene
    /// loader's completion callback, so it stays visible while "LANGame" loads.
    /// </summary>
    public void OnPlayLANGame()
    {
        GameManager.GetManager<LogicManager>().localTeamSize = 1;
        GlobalFunction.AddAllControllerToPlayer(Rewired.ReInput.players.GetPlayer(0));
        SceneStorageManager.SharedInstance.LoadNewScene("LANGame", () => { gameObject.SetActive(false); });
    }
    
    public void ShowSetting()
    {
        GameManager.GetManager<UIManager>().OpenUIWindow(GlobalConstant.KeyUISetting);
    }

    public void AskExitGame()
    {
        LogicManager lm = GameManager.GetManager<LogicManager>();
        DataManager dataManager = GameManager.GetManager<DataManager>();
        UIManager um = GameManager.GetManager<UIManager>();

        // The exit handler goes to the popup as its confirm callback, so the game only exits if
        // the player accepts.
        um.OpenPopupWindow("menu_label_confirmExit", null, lm.ExitGame, GlobalConstant.PopupWindow.YES_NO);
    }

    public void ExitGame()
    {
        GameManager.GetManager<LogicManager>().ExitGame();
    }

    void OnPlayerSelectionStart(PlayerSelectionStartEvent e)
    {
        MenuOff();
    }

    void OnUITestHide(UITestHideEvent e)
    {
        // Only the Canvas is toggled, so the object stays active and keeps its listeners while it
        // is hidden.
        GetComponent<Canvas>().enabled = !e.isHide;
    }

    public void OpenAgeTipWindow()
    {
        GameManager.GetManager<UIManager>().OpenUIWindow(GlobalConstant.KeyUITipWindow);
    }
}
