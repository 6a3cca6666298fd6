using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using NorbeVex;
using Rewired;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Jobs of the players: a solo run with a chosen character, local co-op, switching
/// character at an NPC, training a talent and reviving a partner; then the rules
/// they rest on. Each starts the game from its first scene into the Basement, with the objects the
/// Basement scene would hold, and plays through the home menu and the selection window.
/// </summary>
public class PlayerJobTests
{
    const float Frame = 1f / 30f;

    // ---------------------------------------------------------------- jobs

    [Fact]
    public void SoloRunStartsWithTheChosenCharacterWhoWalksOutOfTheTent()
    {
        var lobby = Lobby.Boot(passGuide: true);
        lobby.OpenHomeMenu();

        // Single mode is the top button when there is no saved run.
        lobby.Push(0, "UIVertical", -1);
        lobby.Press(0, "UISubmit");
        UIPlayerSelect select = lobby.WaitForPlayerSelect();

        // The solo cursor starts on the second card (Ponpon); one step left is Alpha.
        lobby.Push(0, "UIHorizontal", -1);
        Assert.Equal("player_alpha_name", Child(select, "Panel2P/Stats/Name").GetComponent<I2.Loc.Localize>().Term);
        bool exitedTent = false;
        EventDispatcher.Instance.AddListener<ExitTentEvent>(e => exitedTent = true);
        lobby.Press(0, "UISubmit");

        Assert.True(EngineHost.RunUntil(() => exitedTent, 3f, Frame), "the player never left the tent");
        Assert.False(select.gameObject.activeSelf);
        SCPlayer player = Assert.Single(lobby.Players);
        Assert.Equal(Character.player_alpha, player.character);
        Assert.IsType<AlphaPlayerObject>(player.creature);
        Assert.Equal("weapon_pistol", player.creature.CurrentWeapon.keyName);
        Assert.Same(ReInput.players.GetPlayer(0), player.creature.GetComponent<PlayerController>().input);
        Assert.True(GameManager.GetManager<LogicManager>().IsGamePrepair());

        // Out of the tent: 2 units below it, give or take the 0.3 spread.
        Vector3 target = lobby.Scene.tent.position + Vector3.down * 2;
        Assert.InRange(Vector3.Distance(player.creature.transform.position, target), 0f, 0.31f);

        // The HUD shows Alpha's 8 HP and the one gun carried.
        UIPlayerHUD hud = Assert.Single(Object.FindObjectsOfType<UIPlayerHUD>());
        Assert.Equal("8/8", hud.hpBar.text.text);
        Assert.True(hud.weaponIcon[0].gameObject.activeSelf);
        Assert.False(hud.weaponIcon[1].gameObject.activeSelf);

        // The player walks right.
        float x = player.creature.transform.position.x;
        lobby.Hold(0, "Horizontal", 1, 0.5f);
        Assert.InRange(player.creature.transform.position.x - x, 1.5f, 2.5f);
    }

    [Fact]
    public void LocalCoopGivesEachPlayerTheirOwnDeviceCharacterAndHud()
    {
        var lobby = Lobby.Boot(passGuide: true);
        GameObject fnpc = lobby.Scene.hideInMultiPlayer[0];

        lobby.StartLocalCoop();

        Assert.Equal(2, GameManager.GetManager<LogicManager>().localTeamSize);
        Assert.Equal(2, lobby.Players.Count);
        SCPlayer first = lobby.Players[0], second = lobby.Players[1];
        Assert.Equal(Character.player_ponpon, first.character);
        Assert.Equal(Character.player_alpha, second.character);
        Assert.Same(ReInput.players.GetPlayer(0), first.creature.GetComponent<PlayerController>().input);
        Assert.Same(ReInput.players.GetPlayer(1), second.creature.GetComponent<PlayerController>().input);
        // The keyboard and mouse stay with the first player; the pad joined as the second.
        Assert.True(ReInput.players.GetPlayer(0).controllers.hasKeyboard);
        Assert.Contains(ReInput.players.GetPlayer(1).controllers.Controllers, c => c.type == ControllerType.Joystick);

        // One HUD each: the second player's is the 2P one.
        var huds = Object.FindObjectsOfType<UIPlayerHUD>().Select(h => h.name).OrderBy(n => n, System.StringComparer.Ordinal).ToArray();
        Assert.Equal(new[] { "UIPlayerHUD(Clone)", "UIPlayerHUD_2P(Clone)" }, huds);
        // The solo-only parts of the Basement are hidden.
        Assert.False(fnpc.activeSelf);

        // The second player's stick moves only the second player (away from the first).
        Vector3 a = first.creature.transform.position, b = second.creature.transform.position;
        float away = b.x >= a.x ? 1 : -1;
        lobby.Hold(1, "Horizontal", away, 0.5f, ControllerType.Joystick);
        Assert.InRange(Vector3.Distance(a, first.creature.transform.position), 0f, 0.01f);
        Assert.InRange((second.creature.transform.position.x - b.x) * away, 1.5f, 2.5f);

        // Ponpon's lost shield point refills over 10 s, shown as a growing fill on his first pip;
        // once it is whole again the pip is full and keeps no part fill.
        first.creature.CurrentShield = 0;
        EngineHost.Run(10.5f, Frame);
        Assert.Equal(1f, first.creature.CurrentShield);
        UIPlayerHUD hud = Object.FindObjectsOfType<UIPlayerHUD>().Single(h => h.name == "UIPlayerHUD(Clone)");
        UIPlayerHUDShieldItem pip = hud.shield.GetComponentsInChildren<UIPlayerHUDShieldItem>(true)[0];
        Assert.True(pip.okGO.activeSelf);
        Assert.Equal(0f, pip.fill.fillAmount);
    }

    [Fact]
    public void TheCharacterNpcSwitchesToItsHeroAndSellsALockedOne()
    {
        var lobby = Lobby.Boot(passGuide: true, cores: 150, npcs: new[]
        {
            (Character.player_alpha, new Vector3(3, 6, 0)),
            (Character.player_ponpon, new Vector3(1.2f, 0, 0)),
            (Character.player_tokoroa, new Vector3(-5, 0, 0)),
        });
        lobby.StartSolo();
        NPCCharacter alphaNpc = lobby.Scene.npcs[0], ponponNpc = lobby.Scene.npcs[1], tokoroaNpc = lobby.Scene.npcs[2];
        // Alpha is in play, so its NPC is away.
        Assert.False(alphaNpc.gameObject.activeSelf);

        // Ponpon stands next to the tent: the first press greets, the second switches.
        PlayerObject alpha = lobby.Players[0].creature;
        Vector3 spot = alpha.transform.position;
        lobby.Press(0, "Interaction");
        Assert.Same(alpha, lobby.Players[0].creature);
        lobby.Press(0, "Interaction");
        SCPlayer player = Assert.Single(lobby.Players);
        Assert.Equal(Character.player_ponpon, player.character);
        Assert.IsType<PonponPlayerObject>(player.creature);
        Assert.True(alpha == null);
        Assert.InRange(Vector2.Distance(spot, player.creature.transform.position), 0f, 0.01f);
        Assert.True(alphaNpc.gameObject.activeSelf);
        Assert.False(ponponNpc.gameObject.activeSelf);

        // Tokoroa is locked at 100 cores: walk over, greet (the tip shows the price), then buy.
        lobby.Hold(0, "Horizontal", -1, 1.4f);
        lobby.Press(0, "Interaction");
        var tip = Object.FindObjectsOfType<UIPlayerSelectPrompt>().Single(p => p.GetComponentInParent<Canvas>().name == "PanelUnlockPlayerTip");
        Assert.Equal("100", tip.priceText.text);
        lobby.Press(0, "Interaction");
        lobby.WaitForTop<UIPopupWindow>();
        lobby.Push(0, "UIHorizontal", 1);
        lobby.Press(0, "UISubmit");

        EngineHost.Run(0.2f, Frame);
        player = Assert.Single(lobby.Players);
        Assert.Equal(Character.player_tokoroa, player.character);
        Assert.Equal(50, GameManager.GetManager<DataManager>().Core);
        Assert.True(GameManager.GetManager<DataManager>().IsCharacterUnlock(Character.player_tokoroa));
        Assert.False(tokoroaNpc.gameObject.activeSelf);
        Assert.True(ponponNpc.gameObject.activeSelf);
    }

    [Fact]
    public void TrainingAtTheBodyIncreaserSpendsCoresAndRaisesTheTalent()
    {
        var lobby = Lobby.Boot(passGuide: true, cores: 80, bodyIncreaserAt: new Vector3(1.2f, 0, 0));
        lobby.StartSolo();
        BodyIncreaser station = lobby.BodyIncreaser;
        PlayerObject alpha = lobby.Players[0].creature;
        DataManager data = GameManager.GetManager<DataManager>();

        // Standing by, the station shows the next level's price.
        Assert.Equal("50", station.uiPanel.coreCostTexts.text);
        Assert.Equal("talent_alpha_1", station.uiPanel.describeTexts.Term);

        lobby.Press(0, "Interaction");
        // Paid and saved at once; the player is held for the training.
        Assert.Equal(30, data.Core);
        Assert.Equal(1, data.GetTalentLevel("player_alpha"));
        Assert.False(alpha.GetComponent<PlayerController>().IsActive);
        Assert.Equal(0, alpha.talentLevel);

        Assert.True(EngineHost.RunUntil(() => alpha.talentLevel == 1, 15f, Frame), "the training never ended");
        // Level 1 of Alpha's talent: 2 more max HP.
        Assert.Equal(10, alpha.HpMax);
        Assert.True(alpha.GetComponent<PlayerController>().IsActive);
        // Still by the station, the player now sees the price of level 2.
        EngineHost.Run(0.2f, Frame);
        Assert.Equal("100", station.uiPanel.coreCostTexts.text);
        Assert.Equal("30", lobby.CoreCounterText);
    }

    [Fact]
    public void PonponsSecondTalentWidensHisStun()
    {
        var lobby = Lobby.Boot(passGuide: true, cores: 100, bodyIncreaserAt: new Vector3(1.2f, 0, 0));
        // Ponpon's first level was trained in an earlier session; he is the first player's pick.
        NorbeVexPlayerPrefs.SetInt("PLAYER_TALENTplayer_ponpon", 1);
        lobby.StartLocalCoop();
        PlayerObject ponpon = lobby.Players[0].creature;
        var stun = (AreaStunItem)ponpon.currentSkill;
        Assert.Equal(1, ponpon.talentLevel);
        Assert.Equal(5f, stun.range);

        // Level 2 of Ponpon's talent: his stun reaches 7 instead of 5.
        lobby.Press(0, "Interaction");
        Assert.True(EngineHost.RunUntil(() => ponpon.talentLevel == 2, 15f, Frame), "the training never ended");
        Assert.Equal(7f, stun.range);
    }

    [Fact]
    public void RepeatedInteractionPressesReviveAFallenPartner()
    {
        var lobby = Lobby.Boot(passGuide: true);
        lobby.StartLocalCoop();
        PlayerObject rescuer = lobby.Players[0].creature, fallen = lobby.Players[1].creature;
        bool revivedEvent = false;
        EventDispatcher.Instance.AddListener<RevivePartnerEvent>(e => revivedEvent = true);

        fallen.OnDamage(new DamageInfo { faction = Faction.Monster, damage = 99 });
        Assert.True(EngineHost.RunUntil(() => fallen.playerGhost != null, 1f, Frame), "no ghost");
        PlayerGhost ghost = fallen.playerGhost;
        Assert.False(fallen.isAlive);
        // The fallen player floats the ghost with their own pad, up next to the rescuer.
        lobby.Hold(1, "Vertical", 1, 0.2f, ControllerType.Joystick);
        Assert.True(ghost.transform.position.y > fallen.transform.position.y);
        EngineHost.Run(0.3f, Frame);
        // Once the clients are ready, the ghost is dressed in its player's skin.
        Assert.Equal(fallen.key, ghost.ghost.Skeleton.Skin?.Name);

        // Each press fills 0.8 of the 5 needed and it drains 1 a second: six quick presses are not
        // enough, the seventh is.
        for (int i = 0; i < 6; i++)
            lobby.Tap(0, "Interaction");
        Assert.False(fallen.isAlive);
        Assert.InRange(ghost.heart.fillAmount, 0.8f, 0.96f);
        Vector3 ghostSpot = ghost.transform.position;
        lobby.Tap(0, "Interaction");

        Assert.True(EngineHost.RunUntil(() => fallen.isAlive, 1f, Frame), "not revived");
        Assert.Equal(2, fallen.CurrentHp);
        Assert.InRange(Vector2.Distance(ghostSpot, fallen.transform.position), 0f, 0.01f);
        Assert.True(revivedEvent);
        EngineHost.Step(Frame);
        Assert.True(ghost == null);
        Assert.True(rescuer.isAlive);
    }

    // ---------------------------------------------------------------- rules

    [Fact]
    public void OnTheFirstSoloRunTheChosenPlayerGoesStraightToTheGuide()
    {
        var lobby = Lobby.Boot(passGuide: false);
        lobby.StartSolo();

        Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == "Guide", 3f, Frame), "no guide");
        PlayerObject player = Assert.Single(lobby.Players).creature;
        Assert.True(player != null && player.isAlive);
    }

    [Fact]
    public void ALockedCharacterWithAPriceIsBoughtInTheSelectionOnlyWithEnoughCores()
    {
        var lobby = Lobby.Boot(passGuide: true, cores: 120);
        lobby.OpenHomeMenu();
        lobby.Push(0, "UIVertical", -1);
        lobby.Press(0, "UISubmit");
        UIPlayerSelect select = lobby.WaitForPlayerSelect();
        DataManager data = GameManager.GetManager<DataManager>();

        // Pandaa costs 150: the submit only plays the "not enough" cue.
        lobby.Push(0, "UIHorizontal", 1);
        lobby.Push(0, "UIHorizontal", 1);
        lobby.Push(0, "UIHorizontal", 1);
        Assert.Equal("150", Child(select, "Panel1P/Prompt/Price/Text").GetComponent<Text>().text);
        lobby.Press(0, "UISubmit");
        Assert.Same(select, GameManager.GetManager<UIManager>().TopUI);
        Assert.Equal(120, data.Core);
        Assert.False(data.IsCharacterUnlock(Character.player_pandaa));

        // Emy costs 100: confirmed, the cores go and Emy is picked with the next submit.
        lobby.Push(0, "UIHorizontal", -1);
        lobby.Press(0, "UISubmit");
        lobby.WaitForTop<UIPopupWindow>();
        lobby.Push(0, "UIHorizontal", 1);
        lobby.Press(0, "UISubmit");
        Assert.Equal(20, data.Core);
        Assert.True(data.IsCharacterUnlock(Character.player_emy));
        Assert.False(Child(select, "Panel1P/Prompt").activeSelf);
        Assert.Empty(lobby.Players);

        lobby.Press(0, "UISubmit");
        Assert.True(EngineHost.RunUntil(() => lobby.Players.Count == 1, 2f, Frame));
        Assert.Equal(Character.player_emy, lobby.Players[0].character);
        // The unlock is kept in the saved preferences.
        ReloadSavedPrefs();
        Assert.True(data.IsCharacterUnlock(Character.player_emy));
    }

    [Fact]
    public void StarLockedCharactersCannotBeBoughtAndUnlockAfterAClearOfTheirDegree()
    {
        var lobby = Lobby.Boot(passGuide: true, cores: 999);
        DataManager data = GameManager.GetManager<DataManager>();
        lobby.OpenHomeMenu();
        lobby.Push(0, "UIVertical", -1);
        lobby.Press(0, "UISubmit");
        UIPlayerSelect select = lobby.WaitForPlayerSelect();

        // Hunter (-1) asks for a 3-star clear; submitting neither buys nor picks it.
        for (int i = 0; i < 5; i++)
            lobby.Push(0, "UIHorizontal", 1);
        Assert.Equal("menu_label_unlockCondition_threeStar", Child(select, "Panel1P/Prompt/Condition").GetComponent<I2.Loc.Localize>().Term);
        Assert.False(Child(select, "Panel1P/Prompt/Price").activeSelf);
        lobby.Press(0, "UISubmit");
        EngineHost.Run(0.5f, Frame);
        Assert.Same(select, GameManager.GetManager<UIManager>().TopUI);
        Assert.Equal(999, data.Core);
        Assert.Empty(lobby.Players);

        // -1 opens with a clear at degree 3, -2 with one at degree 6; neither opens the other.
        NorbeVexPlayerPrefs.SetInt("PASS_GAME_6", 1);
        Assert.False(data.IsCharacterUnlock(Character.player_hunter));
        Assert.True(data.IsCharacterUnlock(Character.player_boborot));
        NorbeVexPlayerPrefs.SetInt("PASS_GAME_6", 0);
        NorbeVexPlayerPrefs.SetInt("PASS_GAME_3", 2);
        Assert.True(data.IsCharacterUnlock(Character.player_hunter));
        Assert.False(data.IsCharacterUnlock(Character.player_boborot));
        // Free characters are always open; a bought flag opens any.
        Assert.True(data.IsCharacterUnlock(Character.player_ponpon));
        data.SetCharacterUnlock(Character.player_boborot);
        Assert.True(data.IsCharacterUnlock(Character.player_boborot));
    }

    [Fact]
    public void CancellingTheSelectionGoesBackToTheHomeMenu()
    {
        var lobby = Lobby.Boot(passGuide: true);
        lobby.OpenHomeMenu();
        lobby.Push(0, "UIVertical", -1);
        lobby.Press(0, "UISubmit");
        UIPlayerSelect select = lobby.WaitForPlayerSelect();

        lobby.Press(0, "UICancel");
        lobby.WaitForTop<UIHomeMenu>();
        Assert.False(select.gameObject.activeSelf);
        Assert.Empty(lobby.Players);
    }

    [Fact]
    public void WithTooFewCoresTheNpcSaysSoAndTheStationRefusesToTrain()
    {
        var lobby = Lobby.Boot(passGuide: true, cores: 40, npcs: new[] { (Character.player_mirai, new Vector3(1.2f, 0, 0)) },
            bodyIncreaserAt: new Vector3(-1.3f, 0, 0));
        lobby.StartSolo();
        DataManager data = GameManager.GetManager<DataManager>();
        NPCCharacter mirai = lobby.Scene.npcs[0];
        PlayerObject alpha = lobby.Players[0].creature;

        // Mirai costs 200: the second press only brings the "not enough" line.
        lobby.Hold(0, "Horizontal", 1, 0.15f);
        lobby.Press(0, "Interaction");
        lobby.Press(0, "Interaction");
        Assert.Null(GameManager.GetManager<UIManager>().TopUI);
        var bubble = Object.FindObjectsOfType<PanelBubbleMessage>().Single();
        Assert.Equal("chat_character_coreNotEnough", bubble.text.text);
        Assert.Equal(Character.player_alpha, Assert.Single(lobby.Players).character);
        Assert.Equal(40, data.Core);

        // The station's first level costs 50.
        lobby.Hold(0, "Horizontal", -1, 0.6f);
        lobby.Press(0, "Interaction");
        Assert.True(alpha.GetComponent<PlayerController>().IsActive);
        Assert.Equal(40, data.Core);
        Assert.Equal(0, data.GetTalentLevel("player_alpha"));
    }

    [Fact]
    public void SavedTalentLevelsComeBackWithTheCharacterAndMaxedTalentsTrainNoMore()
    {
        var lobby = Lobby.Boot(passGuide: true, cores: 500, bodyIncreaserAt: new Vector3(1.2f, 0, 0), talents: 3);
        lobby.StartSolo();
        PlayerObject alpha = lobby.Players[0].creature;

        // Alpha's three levels: +2 max HP, +1 dodge energy, and the shooter's extra shot.
        Assert.Equal(3, alpha.talentLevel);
        Assert.Equal(10, alpha.HpMax);
        Assert.Equal(4, alpha.energyMax);
        Assert.Equal(2, ((BBShooterItem)alpha.currentSkill).shootCount);

        lobby.Press(0, "Interaction");
        Assert.Equal(500, GameManager.GetManager<DataManager>().Core);
        Assert.True(alpha.GetComponent<PlayerController>().IsActive);
    }

    // ---------------------------------------------------------------- harness

    static GameObject Child(Component root, string path) => root.transform.Find(path).gameObject;

    /// <summary>Drops the cached preferences, so the next read comes from the saved file.</summary>
    static void ReloadSavedPrefs()
    {
        typeof(NorbeVexPlayerPrefs).GetField("json", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).SetValue(null, null);
    }

    /// <summary>
    /// The game booted from its first scene into the Basement, with the objects the absent scene
    /// holds; input is driven as a player would.
    /// </summary>
    sealed class Lobby
    {
        public BasementScene Scene;
        public BodyIncreaser BodyIncreaser;
        public List<SCPlayer> Players => GameManager.GetManager<LogicManager>().GetPlayers();

        public string CoreCounterText => Object.FindObjectOfType<UICoreCounter>(true).coreCount.text;

        public static Lobby Boot(bool passGuide, int cores = 0, (Character, Vector3)[] npcs = null,
            Vector3? bodyIncreaserAt = null, int talents = 0)
        {
            TestGame.Reset();
            // A returning player: the opening was seen on an earlier launch.
            NorbeVexPlayerPrefs.SetBool("IS_NOT_FIRST_GAME", true);
            NorbeVexPlayerPrefs.SetBool(GlobalConstant.PASS_GUIDE, passGuide);
            NorbeVexPlayerPrefs.SetInt(GlobalConstant.FRUIT_CORE, cores);
            NorbeVexPlayerPrefs.SetInt("PLAYER_TALENTplayer_alpha", talents);
            NorbeVexPlayerPrefs.Save(true);

            var lobby = new Lobby();
            var networked = new List<GameObject>();
            UnityEngine.Events.UnityAction<Scene, LoadSceneMode> onLoaded = (scene, mode) =>
            {
                if (scene.name == "Splash")
                {
                    TestGame.CreateSceneScript<SplashScene>();
                }
                else if (scene.name == "Basement")
                {
                    lobby.Scene = CreateBasementScene(npcs ?? new (Character, Vector3)[0], networked);
                    if (bodyIncreaserAt.HasValue)
                        lobby.BodyIncreaser = CreateBodyIncreaser(bodyIncreaserAt.Value, networked);
                }
            };
            SceneManager.sceneLoaded += onLoaded;
            try
            {
                TestGame.CreateSceneScript<EmptyScene>();
                Assert.True(EngineHost.RunUntil(() => lobby.Scene != null, 10f, Frame), "the Basement did not load");
                Assert.True(EngineHost.RunUntil(() => ClientManager.Instance != null, 2f, Frame), "no host");
            }
            finally
            {
                SceneManager.sceneLoaded -= onLoaded;
            }
            // The scene's networked objects wake once the host runs, as Mirror spawns them.
            foreach (GameObject go in networked)
                go.SetActive(true);
            EngineHost.Run(0.2f, Frame);
            return lobby;
        }

        static BasementScene CreateBasementScene((Character, Vector3)[] npcs, List<GameObject> networked)
        {
            var go = new GameObject("BasementScene");
            go.SetActive(false);
            var scene = go.AddComponent<BasementScene>();
            scene.intro = Director("intro", go);
            scene.holding = Director("holding", go);
            scene.turnTo = Director("turnTo", go);
            scene.turnBack = Director("turnBack", go);
            scene.selection = Director("selection", go);
            scene.tent = new GameObject("Tent").transform;
            scene.tent.position = new Vector3(0, 2, 0);
            scene.bgm = new GameObject("BGM");
            scene.bgm.SetActive(false);
            scene.logoEN = new GameObject("LogoEN", typeof(Animator));
            scene.logoCN = new GameObject("LogoCN", typeof(Animator));
            scene.hideInMultiPlayer = new[] { new GameObject("FNPC") };

            scene.npcs = npcs.Select(n =>
            {
                var npcGo = new GameObject("NPC_" + n.Item1);
                npcGo.SetActive(false);
                npcGo.transform.position = n.Item2;
                npcGo.AddComponent<Mirror.NetworkIdentity>();
                npcGo.AddComponent<SpriteRenderer>();
                var npc = npcGo.AddComponent<NPCCharacter>();
                npc.character = n.Item1;
                npc.conversationList = new[] { "chat_character_hello" };
                networked.Add(npcGo);
                return npc;
            }).ToArray();

            var exit = new GameObject("GuideExit");
            exit.SetActive(false);
            exit.transform.position = new Vector3(-9, 0, 0);
            exit.AddComponent<SpriteRenderer>();
            exit.AddComponent<BoxCollider2D>().isTrigger = true;
            var roomExit = exit.AddComponent<RoomExit>();
            roomExit.exitLocation = RoomExit.Location.Left;
            roomExit.mapCover = new GameObject("MapCover").transform;
            roomExit.mapLight = new GameObject("MapLight").transform;
            exit.SetActive(true);
            scene.guideRoomExit = roomExit;

            go.SetActive(true);
            return scene;
        }

        static BodyIncreaser CreateBodyIncreaser(Vector3 position, List<GameObject> networked)
        {
            var go = new GameObject("BodyIncreaser");
            go.SetActive(false);
            go.transform.position = position;
            go.AddComponent<Mirror.NetworkIdentity>();
            go.AddComponent<SpriteRenderer>();
            go.AddComponent<Animator>();
            var station = go.AddComponent<BodyIncreaser>();
            station.trainPos = new GameObject("TrainPos").transform;
            station.trainPos.SetParent(go.transform, false);
            station.trainPos.localPosition = new Vector3(0, 0.5f, 0);

            var panelGo = new GameObject("UIBodyIncreaser", typeof(RectTransform), typeof(Animator));
            panelGo.transform.SetParent(go.transform, false);
            var panel = panelGo.AddComponent<UIBodyIncreaser>();
            panel.coreCostTexts = new GameObject("Cost", typeof(RectTransform)).AddComponent<Text>();
            panel.describeTexts = new GameObject("Describe", typeof(RectTransform)).AddComponent<I2.Loc.Localize>();
            panel.completeTexts = new GameObject("Complete", typeof(RectTransform)).AddComponent<I2.Loc.Localize>();
            panel.levelImages = new[] { new GameObject("Level", typeof(RectTransform)).AddComponent<Image>() };
            station.uiPanel = panel;
            networked.Add(go);
            return station;
        }

        static PlayableDirector Director(string name, GameObject parent)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform);
            return go.AddComponent<PlayableDirector>();
        }

        /// <summary>What the intro timeline's message does when it ends.</summary>
        public void OpenHomeMenu()
        {
            Scene.ShowHomeMenu();
            WaitForTop<UIHomeMenu>();
        }

        /// <summary>Home menu, Single, Alpha (one card left of the start), out of the tent.</summary>
        public void StartSolo()
        {
            OpenHomeMenu();
            Push(0, "UIVertical", -1);
            Press(0, "UISubmit");
            WaitForPlayerSelect();
            Push(0, "UIHorizontal", -1);
            Press(0, "UISubmit");
            Assert.True(EngineHost.RunUntil(() => Players.Count == 1, 2f, Frame), "no player");
            EngineHost.Run(1f, Frame);
        }

        /// <summary>
        /// Home menu, Multiplayer, Local: the keyboard joins first, then the pad; the first player
        /// takes Ponpon (the card it starts on), the second Alpha; then out of the tent.
        /// </summary>
        public void StartLocalCoop()
        {
            OpenHomeMenu();
            Push(0, "UIVertical", -1);
            Push(0, "UIVertical", -1);
            Press(0, "UISubmit");
            WaitForTop<UIMultiplayMode>();
            Push(0, "UIVertical", -1);
            Press(0, "UISubmit");
            WaitForTop<UILocalMultiplay>();
            int system = ReInput.players.SystemPlayer.id;
            Press(system, "UISubmit", ControllerType.Keyboard);
            Press(system, "UISubmit", ControllerType.Joystick);
            Press(1, "UISubmit", ControllerType.Joystick);
            WaitForPlayerSelect();

            Press(0, "UISubmit");
            Push(1, "UIHorizontal", -1, ControllerType.Joystick);
            Press(1, "UISubmit", ControllerType.Joystick);
            Assert.True(EngineHost.RunUntil(() => Players.Count == 2, 2f, Frame), "no players");
            EngineHost.Run(1f, Frame);
        }

        /// <summary>The selection window, taking input as the selection timeline's signal makes it.</summary>
        public UIPlayerSelect WaitForPlayerSelect()
        {
            UIPlayerSelect select = WaitForTop<UIPlayerSelect>();
            select.Play();
            return select;
        }

        public T WaitForTop<T>() where T : UIBase
        {
            Assert.True(EngineHost.RunUntil(() => GameManager.GetManager<UIManager>().TopUI is T, 2f, Frame),
                typeof(T).Name + " did not open");
            EngineHost.Run(0.3f, Frame);
            return (T)GameManager.GetManager<UIManager>().TopUI;
        }

        /// <summary>Pushes a stick for two frames, then waits out the menus' 0.2 s step.</summary>
        public void Push(int player, string axis, float value, ControllerType device = ControllerType.Keyboard)
        {
            EngineHost.SetAxis(player, axis, value, device);
            EngineHost.Step(Frame);
            EngineHost.Step(Frame);
            EngineHost.SetAxis(player, axis, 0, device);
            EngineHost.Run(0.25f, Frame);
        }

        public void Hold(int player, string axis, float value, float seconds, ControllerType device = ControllerType.Keyboard)
        {
            EngineHost.SetAxis(player, axis, value, device);
            EngineHost.Run(seconds, Frame);
            EngineHost.SetAxis(player, axis, 0, device);
            EngineHost.Step(Frame);
        }

        /// <summary>A press and release, then the menus' 0.2 s step.</summary>
        public void Press(int player, string action, ControllerType device = ControllerType.Keyboard)
        {
            Tap(player, action, device);
            EngineHost.Run(0.25f, Frame);
        }

        /// <summary>A quick press: down one frame, up the next.</summary>
        public void Tap(int player, string action, ControllerType device = ControllerType.Keyboard)
        {
            EngineHost.SetButton(player, action, true, device);
            EngineHost.Step(Frame);
            EngineHost.SetButton(player, action, false, device);
            EngineHost.Step(Frame);
        }
    }
}
