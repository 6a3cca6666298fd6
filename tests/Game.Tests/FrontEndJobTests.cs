using System;
using NorbeVex;
using SimpleJSON;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The front end: the opening, the home menu, quitting, the account and real-name checks, and the
/// settings windows. The game boots from EmptyScene as the start does; the tests
/// put in the scripts the absent scenes hold (SplashScene, the opening's OpeningSkip with its
/// SkipTip, BasementScene) and drive the windows with Rewired UI actions.
/// </summary>
public class FrontEndJobTests : IDisposable
{
    const float Frame = 1f / 30f;

    /// <summary>The scene scripts are put in for these tests only.</summary>
    public void Dispose()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    // ---- Watch or skip the opening ----

    [Fact]
    public void CancelPressedTwiceSkipsTheOpeningToTheBasement()
    {
        NewGame(firstLaunch: true, openingSeconds: 20f);
        Assert.True(EngineHost.RunUntil(() => opening != null, 10f, Frame));
        EngineHost.Run(1f, Frame);
        SkipTip tip = opening.GetComponentInChildren<SkipTip>();
        Assert.False(tip.tipGameObject.activeSelf);

        // The first press shows the prompt, the second one while it shows skips.
        Press("UICancel");
        Assert.True(tip.tipGameObject.activeSelf);
        Press("UICancel");
        Assert.False(tip.gameObject.activeSelf);

        Assert.True(EngineHost.RunUntil(() => basement != null, 1f, Frame));
        Assert.Equal("Basement", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void UnskippedOpeningPlaysToItsEndAndThePromptHidesTwoSecondsAfterAPress()
    {
        NewGame(firstLaunch: true, openingSeconds: 5f);
        Assert.True(EngineHost.RunUntil(() => opening != null, 10f, Frame));
        SkipTip tip = opening.GetComponentInChildren<SkipTip>();

        Press("UISubmit");
        Assert.True(tip.tipGameObject.activeSelf);
        EngineHost.Run(2.1f, Frame);
        Assert.False(tip.tipGameObject.activeSelf);

        // The Basement loads in the background but waits for the end of the timeline.
        EngineHost.Run(2f, Frame);
        Assert.Null(basement);
        Assert.True(EngineHost.RunUntil(() => basement != null, 1.5f, Frame));
    }

    // ---- Use the home menu ----

    [Fact]
    public void TheSingleEntryOfTheHomeMenuOpensTheCharacterSelection()
    {
        UIHomeMenu menu = BootToHomeMenu();
        // Without a saved round the menu holds single, multiplayer, settings and exit.
        Assert.False(Button(menu, 0).gameObject.activeSelf);
        Assert.True(Button(menu, 1).gameObject.activeSelf);

        Push("UIVertical", -1f);
        Assert.True(Button(menu, 1).highlightObject.activeSelf);
        Press("UISubmit");

        EngineHost.Run(1f, Frame);
        Assert.False(menu.gameObject.activeSelf);
        Assert.IsType<UIPlayerSelect>(GameManager.GetManager<UIManager>().TopUI);
    }

    [Fact]
    public void ContinueShowsWithASavedRoundAndACorruptOneIsDroppedFromTheMenu()
    {
        UIHomeMenu menu = BootToHomeMenu(savedRound: true);
        Assert.True(Button(menu, 0).gameObject.activeSelf);

        Push("UIVertical", -1f);
        Assert.True(Button(menu, 0).highlightObject.activeSelf);
        Press("UISubmit");

        // The save holds no run: it is deleted, the entry goes and the menu stays.
        Assert.False(Button(menu, 0).gameObject.activeSelf);
        Assert.False(GameManager.GetManager<DataManager>().IsRoundExist);
        Assert.True(menu.gameObject.activeSelf);
    }

    [Fact]
    public void SingleModeWithASavedRoundAsksFirstAndYesDeletesTheSave()
    {
        UIHomeMenu menu = BootToHomeMenu(savedRound: true);
        DataManager data = GameManager.GetManager<DataManager>();
        Push("UIVertical", -1f);
        Push("UIVertical", -1f);
        Assert.True(Button(menu, 1).highlightObject.activeSelf);

        Press("UISubmit");
        UIPopupWindow popup = Popup();
        Assert.Equal("menu_label_confirmDeleteRound", popup.mainText.text);
        Press("UICancel");
        Assert.False(popup.gameObject.activeSelf);
        Assert.True(data.IsRoundExist);
        Assert.True(menu.gameObject.activeSelf);

        Press("UISubmit");
        // Yes is the button selected first.
        Assert.True(popup.buttons[1].highlightObject.activeSelf);
        Press("UISubmit");
        Assert.False(data.IsRoundExist);
        EngineHost.Run(1f, Frame);
        Assert.False(menu.gameObject.activeSelf);
    }

    // ---- Quit the game ----

    [Fact]
    public void CancelOnTheHomeMenuAsksToQuitAndYesQuits()
    {
        BootToHomeMenu();
        Press("UICancel");
        UIPopupWindow popup = Popup();
        Assert.Equal("menu_label_confirmExit", popup.mainText.text);
        Assert.False(EngineHost.QuitRequested);

        Press("UISubmit");
        Assert.True(EngineHost.QuitRequested);
    }

    [Fact]
    public void NoKeepsTheGameAndTheExitEntryQuitsWithoutAsking()
    {
        UIHomeMenu menu = BootToHomeMenu();
        Press("UICancel");
        UIPopupWindow popup = Popup();
        Push("UIHorizontal", -1f);
        Assert.True(popup.buttons[0].highlightObject.activeSelf);
        Press("UISubmit");
        Assert.False(popup.gameObject.activeSelf);
        Assert.False(EngineHost.QuitRequested);

        // Exit is the last of the four entries.
        for (int i = 0; i < 4; i++)
            Push("UIVertical", -1f);
        Assert.True(Button(menu, 4).highlightObject.activeSelf);
        Press("UISubmit");
        Assert.True(EngineHost.QuitRequested);
        Assert.False(popup.gameObject.activeSelf);
    }

    // ---- Account, age rating and real-name check ----

    [Fact]
    public void WithoutThePublisherSdkTheAgeTipAndAccountButtonsAreHiddenAndTheAgeTipOpensItsWindow()
    {
        UIHomeMenu menu = BootToHomeMenu();
        Assert.False(menu.ageTipButton.gameObject.activeSelf);
        Assert.False(menu.accountCenterButton.gameObject.activeSelf);

        // The age-tip button, shown with the SDK, opens the tip window; submit closes it.
        UIManager ui = GameManager.GetManager<UIManager>();
        menu.ageTipButton.onClick.Invoke();
        UITipWindow tip = Assert.IsType<UITipWindow>(ui.TopUI);
        Press("UISubmit");
        Assert.False(tip.gameObject.activeSelf);
        Assert.Same(menu, ui.TopUI);
    }

    [Fact]
    public void IdCheckStoresOnlyAPassAndShowsTheFailTipOtherwise()
    {
        BootToHomeMenu();
        UIManager ui = GameManager.GetManager<UIManager>();
        // Nothing in the game opens this window; it is opened by its key as an opener would.
        ui.OpenUIWindow(GlobalConstant.KeyUIIdCheck);
        UIIdCheck check = (UIIdCheck)ui.TopUI;

        check.nameInput.text = "Li Lei";
        check.idNumInput.text = "11010519491231002X";
        Click(check.submitButton);
        Assert.True(check.failTip.activeSelf);
        Assert.True(check.gameObject.activeSelf);

        Click(check.touristButton);
        Assert.False(check.gameObject.activeSelf);
        Assert.False(NorbeVexPlayerPrefs.HasKey(GlobalConstant.IS_PASS_ID_CHECK));

        ui.OpenUIWindow(GlobalConstant.KeyUIIdCheck);
        check.nameInput.text = "李雷";
        Click(check.submitButton);
        Assert.False(check.gameObject.activeSelf);
        Assert.True(NorbeVexPlayerPrefs.GetBool(GlobalConstant.IS_PASS_ID_CHECK));
    }

    [Fact]
    public void IdNumbersFollowTheNationalStandard()
    {
        // 18 digits: province code, yyyyMMdd birth date and the weighted check character, which
        // may be x in either case.
        Assert.True(UIIdCheck.CheckIdCard("11010519491231002X"));
        Assert.True(UIIdCheck.CheckIdCard("11010519491231002x"));
        Assert.False(UIIdCheck.CheckIdCard("110105194912310021"));
        Assert.False(UIIdCheck.CheckIdCard("99010519491231002X"));
        Assert.False(UIIdCheck.CheckIdCard("11010519491331002X"));
        Assert.False(UIIdCheck.CheckIdCard("1101051949123100AX"));
        // 15 digits: province code and a yyMMdd birth date, no check character. The date is read
        // in the machine's date order; 12-12-12 is a date in any order, 49-13-31 in none.
        Assert.True(UIIdCheck.CheckIdCard("110105121212002"));
        Assert.False(UIIdCheck.CheckIdCard("110105491331002"));
        // Any other length fails.
        Assert.False(UIIdCheck.CheckIdCard("1101051949123100"));
    }

    // ---- Change settings on desktop ----

    [Fact]
    public void SettingsChangedInTheWindowApplyAtOnceAreSavedOnCloseAndApplyOnTheNextLaunch()
    {
        string dataDir = null;
        UIHomeMenu menu = BootToHomeMenu(dir => dataDir = dir);
        for (int i = 0; i < 3; i++)
            Push("UIVertical", -1f);
        Press("UISubmit");
        UISettings settings = (UISettings)GameManager.GetManager<UIManager>().TopUI;
        Assert.Equal("v" + Application.version, settings.version.text);
        UISettingCategory game = (UISettingCategory)settings.categoryContainers[0];
        Assert.Equal(Highlighted, game.settingList[0].highlightArray[0].color);

        // Music from 8 down to 5 is heard at once: a ratio of 0.5 is about -6 dB.
        for (int i = 0; i < 3; i++)
            Push("UIHorizontal", -1f);
        Assert.Equal("5", game.settingList[0].listText.text);
        Assert.Equal(-6.02f, MixerDb(BGMManager.SharedInstance.bgmMixer), 2);

        // The language, last row of the game tab, goes from English to the next one at once.
        for (int i = 0; i < 6; i++)
            Push("UIVertical", -1f);
        Assert.Equal((Color)Color.white, game.settingList[0].highlightArray[0].color);
        Assert.Equal(Highlighted, game.settingList[6].highlightArray[0].color);
        Push("UIHorizontal", 1f);
        Assert.Equal("Chinese", I2.Loc.LocalizationManager.CurrentLanguage);
        Assert.Equal("Chinese", game.settingList[6].listText.text);

        // Display tab: a smaller window size, windowed, then vsync on, each at once.
        Push("UINext", 1f);
        Assert.False(game.gameObject.activeSelf);
        UISettingCategory display = (UISettingCategory)settings.categoryContainers[1];
        Assert.True(settings.categoryHighlights[1].activeSelf);
        Assert.Equal("1920 x 1080", display.settingList[0].listText.text);
        Push("UIHorizontal", -1f);
        Assert.Equal(1600, Screen.width);
        Assert.Equal(900, Screen.height);
        Push("UIVertical", -1f);
        Push("UIHorizontal", 1f);
        Assert.False(Screen.fullScreen);
        Assert.Equal(0, QualitySettings.vSyncCount);
        Push("UIVertical", -1f);
        Push("UIHorizontal", 1f);
        Assert.Equal(1, QualitySettings.vSyncCount);

        // Closing writes the choices to disk and shows the saving sign.
        Assert.False(System.IO.File.Exists(System.IO.Path.Combine(dataDir, "PLAYERPREFS.sav")));
        Press("UICancel");
        Assert.False(settings.gameObject.activeSelf);
        Assert.Same(menu, GameManager.GetManager<UIManager>().TopUI);
        Assert.True(GameObject.Find("UISavingTip").activeSelf);

        // A new process on the same save folder applies them again.
        NewGame(firstLaunch: false, dataDir: dataDir);
        Assert.True(EngineHost.RunUntil(() => basement != null, 10f, Frame));
        EngineHost.Step(Frame);
        Assert.Equal("Chinese", I2.Loc.LocalizationManager.CurrentLanguage);
        Assert.Equal(1, QualitySettings.vSyncCount);
        Assert.Equal(1600, Screen.width);
        Assert.Equal(900, Screen.height);
        Assert.False(Screen.fullScreen);
        Assert.Equal(-6.02f, MixerDb(BGMManager.SharedInstance.bgmMixer), 2);
    }

    // ---- Replay the opening from the credits ----

    [Fact]
    public void TheCreditsReplayTheOpeningAndCloseTheMenus()
    {
        UIHomeMenu menu = BootToHomeMenu();
        for (int i = 0; i < 3; i++)
            Push("UIVertical", -1f);
        Press("UISubmit");
        UISettings settings = (UISettings)GameManager.GetManager<UIManager>().TopUI;
        for (int i = 0; i < 3; i++)
            Push("UINext", 1f);
        UISettingCategoryStaff staff = (UISettingCategoryStaff)settings.categoryContainers[3];
        Assert.True(staff.gameObject.activeSelf);

        Click(staff.playOpeningSceneButton);
        Assert.True(EngineHost.RunUntil(() => opening != null, 3f, Frame));
        Assert.Equal("OpeningScene", SceneManager.GetActiveScene().name);
        EngineHost.Step(Frame);
        Assert.False(settings.gameObject.activeSelf);
        Assert.False(menu.gameObject.activeSelf);
        Assert.Null(GameManager.GetManager<UIManager>().TopUI);
    }

    // ---- Mobile settings and on-screen HUD layout ----

    [Fact]
    public void DraggedHudButtonsStayInTheirAreaAreSavedAndResetToDefaults()
    {
        BootToHomeMenu();
        UIManager ui = GameManager.GetManager<UIManager>();
        // The mobile settings window's custom-layout button opens this window by its key.
        ui.OpenUIWindow(GlobalConstant.KeyUISettingHud);
        UISettingsHud hud = (UISettingsHud)ui.TopUI;
        CustomHudSet move = hud.customHud.items.Find(i => i.key == HudKey.Move);
        RectTransform moveRect = move.GetComponent<RectTransform>();
        Assert.Equal(new Vector2(452f, 323f), moveRect.anchoredPosition);

        // The move stick keeps wholly to the left half: a drag past the middle (1024) stops half
        // its 200 width short of it.
        Drag(move, new Vector2(452f, 323f), new Vector2(700f, 500f));
        Assert.Equal(new Vector2(700f, 500f), moveRect.anchoredPosition);
        Drag(move, new Vector2(700f, 500f), new Vector2(1500f, 500f));
        Assert.Equal(new Vector2(924f, 500f), moveRect.anchoredPosition);

        Press("UICancel");
        Assert.False(hud.gameObject.activeSelf);
        Assert.Equal(924f, NorbeVexPlayerPrefs.GetFloat(CustomHud.CustomSavaKeyX + HudKey.Move));
        Assert.Equal(500f, NorbeVexPlayerPrefs.GetFloat(CustomHud.CustomSavaKeyY + HudKey.Move));

        ui.OpenUIWindow(GlobalConstant.KeyUISettingHud);
        Assert.Equal(new Vector2(924f, 500f), moveRect.anchoredPosition);
        Click(hud.resetButton);
        Assert.Equal(new Vector2(452f, 323f), moveRect.anchoredPosition);
        Assert.Equal(323f, NorbeVexPlayerPrefs.GetFloat(CustomHud.CustomSavaKeyY + HudKey.Move));
    }

    [Fact]
    public void MobileFrameRateAndResolutionApplyAtOnce()
    {
        TestGame.Reset();
        SettingManager.SetFrameRate_Moblie(false);
        Assert.Equal(30, Application.targetFrameRate);
        Assert.False(SettingManager.GetFrameRate_Moblie());
        SettingManager.SetFrameRate_Moblie(true);
        Assert.Equal(60, Application.targetFrameRate);

        // Low resolution halves the height but keeps at least 720 lines: 720 of 1080 here.
        MobileResolution.Init();
        SettingManager.SetResolution_Mobile(false);
        Assert.Equal(1280, Screen.width);
        Assert.Equal(720, Screen.height);
        Assert.False(SettingManager.GetResolution_Moblie());
        SettingManager.SetResolution_Mobile(true);
        Assert.Equal(1920, Screen.width);
        Assert.Equal(1080, Screen.height);
    }

    // ---- Helpers ----

    static readonly Color Highlighted = new Color32(245, 255, 75, 255);

    static float openingLength;
    static OpeningSkip opening;
    static BasementScene basement;

    /// <summary>
    /// A new process of the game on a fresh save folder (or the given one), up to the point where
    /// the start creates EmptyScene. The scripts of the scenes it loads are put in by OnSceneLoaded.
    /// </summary>
    static string NewGame(bool firstLaunch, float openingSeconds = 1f, string dataDir = null)
    {
        string dir = TestGame.Reset(dataDir);
        if (!firstLaunch)
            NorbeVexPlayerPrefs.SetBool("IS_NOT_FIRST_GAME", true);
        openingLength = openingSeconds;
        opening = null;
        basement = null;
        SceneManager.sceneLoaded -= OnSceneLoaded;
        SceneManager.sceneLoaded += OnSceneLoaded;
        TestGame.CreateSceneScript<EmptyScene>();
        return dir;
    }

    /// <summary>
    /// Boots a returning player's game into the Basement and opens the home menu, as the intro
    /// timeline's signal does, once the host is up. The menu takes input after one frame.
    /// </summary>
    static UIHomeMenu BootToHomeMenu(Action<string> withDataDir = null, bool savedRound = false)
    {
        string dir = TestGame.Reset();
        if (savedRound)
        {
            // A round left by an earlier session; it holds no run.
            JSONObject round = new JSONObject();
            round["IsBossRush"] = false;
            MultiPlatformFileIO.Save("ROUND_DATA", round, false);
        }
        NewGame(firstLaunch: false, dataDir: dir);
        withDataDir?.Invoke(dir);
        Assert.True(EngineHost.RunUntil(() => basement != null && ClientManager.Instance != null, 10f, Frame));
        EngineHost.Run(0.5f, Frame);
        basement.ShowHomeMenu();
        EngineHost.Run(0.5f, Frame);
        UIHomeMenu menu = GameManager.GetManager<UIManager>().TopUI as UIHomeMenu;
        Assert.NotNull(menu);
        return menu;
    }

    static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (scene.name == "Splash")
            TestGame.CreateSceneScript<SplashScene>();
        else if (scene.name == "OpeningScene")
            opening = CreateOpeningScene();
        else if (scene.name == "Basement")
            basement = TestGame.CreateSceneScript<BasementScene>();
    }

    /// <summary>
    /// The opening scene: OpeningSkip with the intro timeline and a SkipTip child whose prompt
    /// button is an SCButton.
    /// </summary>
    static OpeningSkip CreateOpeningScene()
    {
        GameObject go = new GameObject("Opening");
        go.SetActive(false);
        OpeningSkip skip = go.AddComponent<OpeningSkip>();
        OpeningTimeline asset = ScriptableObject.CreateInstance<OpeningTimeline>();
        asset.length = openingLength;
        skip.timeline = Child(go, "Timeline").AddComponent<PlayableDirector>();
        skip.timeline.playableAsset = asset;

        GameObject tipRoot = Child(go, "SkipTip");
        SkipTip tip = tipRoot.AddComponent<SkipTip>();
        tip.tipGameObject = Child(tipRoot, "Tip");
        tip.tipGameObject.AddComponent<SCButton>();
        tip.tipImage = Child(tip.tipGameObject, "Icon").AddComponent<Image>();
        tip.tipTextGameObject = Child(tip.tipGameObject, "ButtonName");
        tip.tipText = tip.tipTextGameObject.AddComponent<Text>();
        tip.phoneTip = Child(tip.tipGameObject, "PhoneTip");
        go.SetActive(true);
        return skip;
    }

    /// <summary>The intro timeline asset of the opening scene, which lasts its length.</summary>
    class OpeningTimeline : PlayableAsset
    {
        public float length;

        public override double duration
        {
            get { return length; }
        }

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            return Playable.Null;
        }
    }

    static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    /// <summary>A press and release of a UI button; windows act on the release.</summary>
    static void Press(string action)
    {
        EngineHost.SetButton(0, action, true);
        EngineHost.Step(Frame);
        EngineHost.SetButton(0, action, false);
        EngineHost.Step(Frame);
        // Windows take one step of navigation every 0.2 s.
        EngineHost.Run(0.25f, Frame);
    }

    /// <summary>A short push of a UI axis.</summary>
    static void Push(string axis, float value)
    {
        EngineHost.SetAxis(0, axis, value);
        EngineHost.Step(Frame);
        EngineHost.SetAxis(0, axis, 0f);
        EngineHost.Step(Frame);
        EngineHost.Run(0.25f, Frame);
    }

    /// <summary>A mouse click, as the event system delivers it.</summary>
    static void Click(Component target)
    {
        ((IPointerClickHandler)target).OnPointerClick(new PointerEventData(EventSystem.current));
        EngineHost.Step(Frame);
    }

    /// <summary>A touch drag from one screen point to another, as the event system delivers it.</summary>
    static void Drag(CustomHudSet item, Vector2 from, Vector2 to)
    {
        PointerEventData e = new PointerEventData(EventSystem.current) { position = from };
        item.OnBeginDrag(e);
        e.position = to;
        item.OnDrag(e);
        item.OnEndDrag(e);
        EngineHost.Step(Frame);
    }

    static float MixerDb(UnityEngine.Audio.AudioMixer mixer)
    {
        float db;
        Assert.True(mixer.GetFloat("VOLUME", out db));
        return db;
    }

    static SCButton Button(UIHomeMenu menu, int index)
    {
        return menu.allButtons[index];
    }

    static UIPopupWindow Popup()
    {
        UIPopupWindow popup = GameManager.GetManager<UIManager>().TopUI as UIPopupWindow;
        Assert.NotNull(popup);
        return popup;
    }
}
