using System.Collections.Generic;
using Mirror;
using NorbeVex;
using TMPro;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using UnityEngine.Tilemaps;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The Basement's jobs: hard-mode altar, Boss Rush entrance, compendium, achievements book, idle
/// objects, and the unlocks behind the last two. The Basement's objects are scene content, so each
/// test makes them as the scene holds them; a player made by the game walks up and presses
/// Interaction.
/// </summary>
public class BasementJobTests
{
    const float Frame = 1f / 30f;

    [Fact]
    public void StoneMenAtTheAltarChooseHardModesThatTheRunLoads()
    {
        PlayerObject player = StartBasement();
        DataManager data = GameManager.GetManager<DataManager>();
        LogicManager logic = GameManager.GetManager<LogicManager>();
        data.PassGame = true;
        data.PlusPassGameCount(0);
        HardModeAltar altar = MakeAltar();

        // After a first clear the altar is lit with three stone men.
        Assert.True(altar.activeStoneman.gameObject.activeSelf);
        Assert.Equal(3, System.Array.FindAll(altar.stoneMans, x => x.gameObject.activeSelf).Length);

        Interact(player, altar.stoneMans[0]);
        Assert.IsType<BoomGameMode>(Assert.Single(logic.GetHardModes()));
        Assert.True(altar.stoneMans[0].GetComponent<Animator>().GetBool("Enable"));
        Assert.Equal("X1.2", altar.numText.text);
        Assert.True(altar.starArray[0].activeSelf);
        Assert.False(altar.starArray[1].activeSelf);

        Interact(player, altar.stoneMans[2]);
        Assert.Equal(2, logic.HardModeDegree);
        Assert.Equal("X1.4", altar.numText.text);
        Assert.True(altar.starArray[1].activeSelf);

        // The player walks over the start trigger and out by the bottom exit; the run starts on
        // the next scene: the chosen modes load and cores drop 1.4 times.
        GameObject trigger = new GameObject("StartGameTrigger");
        trigger.transform.position = new Vector3(0, -3);
        trigger.AddComponent<BoxCollider2D>().isTrigger = true;
        trigger.AddComponent<StartGameTrigger>();
        WalkTo(player, new Vector3(0, -3));
        EventDispatcher.Instance.Raise(new ExitRoomEvent(RoomExit.Location.Bottom));
        Assert.True(EngineHost.RunUntil(() => logic.GetHardModes().TrueForAll(x => x.isLoad), 5f, Frame));
        Assert.StartsWith("Forest_", SceneManager.GetActiveScene().name);
        Assert.Equal(1.4f, GameManager.GetManager<LootManager>().UpgradeCore, 3);
    }

    [Fact]
    public void TheBossRushEntranceAsksAndFliesThePlayerToBossRushForTenCores()
    {
        PlayerObject player = StartBasement();
        DataManager data = GameManager.GetManager<DataManager>();
        data.PlusPassGameCount(3);
        data.Core = 25;
        BossRushEntrance entrance = MakeBossRushEntrance();

        Interact(player, entrance);
        UIPopupWindow popup = Object.FindObjectOfType<UIPopupWindow>();
        Assert.Same(popup, GameManager.GetManager<UIManager>().TopUI);
        Assert.Equal("menu_label_bossRushConfirm", popup.mainText.text);
        Assert.Equal(0f, Time.timeScale);

        // Yes is the second button.
        PressAxis("UIHorizontal", 1f);
        PressButton("UISubmit");
        Assert.False(popup.gameObject.activeSelf);
        Assert.Equal(25, data.Core);

        // The entrance launches the player and the Boss Rush map loads; the cores are paid then.
        Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == "ToBossRushRoom", 6f, Frame));
        Assert.True(EngineHost.RunUntil(() => data.Core == 15, 1f, Frame));
        Assert.Equal(RoomCategory.Rest, GameManager.GetManager<LevelManager>().CurrentRoom.type);
    }

    [Fact]
    public void TheManualBookOpensTheCompendiumWithAPageForWeaponsEnemiesAndBosses()
    {
        PlayerObject player = StartBasement();
        // Earlier sessions unlocked the pistol and made 12 kills with the SMG.
        NorbeVexPlayerPrefs.SetBool("UNLOCK_weapon_pistol", true);
        NorbeVexPlayerPrefs.SetInt("WEAPON_KILL_weapon_smg", 12);
        ManualBook book = MakeInteractive<ManualBook>("ManualBook", new Vector3(2, 0));

        Interact(player, book);
        UIManual manual = Object.FindObjectOfType<UIManual>();
        Assert.NotNull(manual);
        Assert.Same(manual, GameManager.GetManager<UIManager>().TopUI);
        Assert.Equal(0f, Time.timeScale);

        // The weapon page lists every weapon row; the pistol is unlocked and shows its damage.
        UIManualList weapons = manual.scrollLists[0];
        Assert.Equal(new[] { "weapon_pistol", "weapon_smg", "weapon_sword", "weapon_railgun", "weapon_melonHammer", "weapon_wallet",
            "weapon_shotgun", "weapon_huntingSnipeGun", "weapon_greatSword", "weapon_rifle", "weapon_blunderbuss" },
            weapons.itemList.ConvertAll(x => x.weapon.Key));
        Assert.True(weapons.itemList[0].IsUnlocked);
        Assert.Equal("weapon_pistol", manual.weaponPanel.nameText.Term);
        Assert.Equal("10", manual.weaponPanel.damageText.text);

        // Right selects the SMG: locked, shown as "???" with its kills toward the unlock.
        PressAxis("UIHorizontal", 1f);
        Assert.Equal(1, weapons.index);
        Assert.Equal("???", manual.weaponPanel.nameText.GetComponent<Text>().text);
        Assert.Equal("?", manual.weaponPanel.damageText.text);
        Assert.Equal("12/20", manual.weaponPanel.progressText.text);

        // Next page: the common enemies; then the leaders and bosses.
        PressAxis("UINext", 1f);
        Assert.True(manual.scrollLists[1].gameObject.activeSelf);
        Assert.False(weapons.gameObject.activeSelf);
        Assert.Equal(new[] { "monster_ahpple", "monster_pearYellow", "monster_whatmelon" },
            manual.scrollLists[1].itemList.ConvertAll(x => x.enemy.Key));
        Assert.Equal("0/20", manual.enemyPanel.progressText.text);
        PressAxis("UINext", 1f);
        Assert.Equal(new[] { "monster_melonTowser" }, manual.scrollLists[2].itemList.ConvertAll(x => x.enemy.Key));
        Assert.Equal("0/3", manual.enemyPanel.progressText.text);

        // Cancel closes the compendium and the game runs again.
        PressButton("UICancel");
        Assert.False(manual.gameObject.activeSelf);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void TheAchievementBookOpensTheStampsWithTheProgressOfEach()
    {
        PlayerObject player = StartBasement();
        // Earlier sessions won the apple stamp and killed 42 pears.
        NorbeVexPlayerPrefs.SetBool("ACHIEVEMENT_DATAkill_apple_100", true);
        NorbeVexPlayerPrefs.SetInt("ACHIEVEMENT_DATA_PROGRASSkill_pear_100", 42);
        AchievementBook book = MakeInteractive<AchievementBook>("AchievementBook", new Vector3(2, 0));

        Interact(player, book);
        UIAchievement window = Object.FindObjectOfType<UIAchievement>();
        Assert.NotNull(window);
        Assert.Equal(0f, Time.timeScale);
        int rows = GameManager.GetManager<DataManager>().config.Achievement.Count;
        Assert.Equal(rows, window.stampPage.childCount);
        // One of 36 stamps is held: 3 %.
        Assert.Equal((100f / rows).ToString("0"), window.coverProgressText.text);

        // The first stamp is selected: held, so its progress shows full.
        Assert.Equal("achievement_title_kill_apple_100", window.stampTitle.Term);
        Assert.Equal("100/100", window.progressText.text);
        // The next one shows the kills so far.
        PressAxis("UIHorizontal", 1f);
        Assert.Equal("achievement_title_kill_pear_100", window.stampTitle.Term);
        Assert.Equal("42/100", window.progressText.text);
        // A stamp without a counter hides the progress.
        PressAxis("UIHorizontal", 1f);
        PressAxis("UIHorizontal", 1f);
        Assert.Equal("achievement_title_kill_boss_towser", window.stampTitle.Term);
        Assert.False(window.progress.activeSelf);
        // Up from the first row wraps to the same column in the last row.
        PressAxis("UIVertical", 1f);
        Assert.Equal("achievement_title_" + GameManager.GetManager<DataManager>().config.Achievement[(3 - 6 + rows) % rows].AchievementType,
            window.stampTitle.Term);

        window.backButtons[0].onClick.Invoke();
        Assert.False(window.gameObject.activeSelf);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void ThePianoTheChairTheNoteAndTheNpcAnswerThePlayer()
    {
        PlayerObject player = StartBasement();
        var hideEvents = new List<bool>();
        EventDispatcher.Instance.AddListener<UITestHideEvent>(e => hideEvents.Add(e.isHide));

        // The piano: its view and music while the player stays, the radio's music after.
        Piano piano = MakePiano(new Vector3(-6, 0));
        Interact(player, piano);
        Assert.True(piano.ui.activeSelf);
        Assert.True(piano.cameraVirtual.activeSelf);
        Assert.Same(piano.enterClip, BGMManager.SharedInstance.bgmSource.clip);
        // Pressing again while it plays changes nothing.
        Interact(player, piano);
        WalkTo(player, new Vector3(0, -4));
        Assert.False(piano.ui.activeSelf);
        Assert.Same(piano.lastClip, BGMManager.SharedInstance.bgmSource3D.clip);
        Assert.Equal(piano.pos, BGMManager.SharedInstance.transform.position);
        Assert.Equal(new[] { true, false }, hideEvents);

        // The chair: Alpha's resting figure shows in place of the player until any input.
        RestChair chair = MakeRestChair(new Vector3(6, 0));
        Interact(player, chair);
        Assert.True(chair.characters[0].restGO.activeSelf);
        Assert.False(chair.characters[1].restGO.activeSelf);
        Assert.False(player.GetComponent<MeshRenderer>().enabled);
        Assert.True(player.isStun);
        PressButton("Attack");
        Assert.False(chair.characters[0].restGO.activeSelf);
        Assert.True(player.GetComponent<MeshRenderer>().enabled);
        Assert.False(player.isStun);

        // The note: a button prompt, then the note's text.
        PaperTip note = MakeInteractive<PaperTip>("PaperTip", new Vector3(0, 4), x => x.term = "note_basement_guide");
        WalkTo(player, new Vector3(0, 3.4f));
        Assert.True(Panel("PanelTip", note).activeSelf);
        PressButton("Interaction");
        Assert.False(Panel("PanelTip", note).activeSelf);
        Assert.Equal("note_basement_guide", Panel("PanelBubbleNote", note).GetComponent<PanelBubbleMessage>().text.text);

        // An NPC says one of its lines, and the bubble goes when the player walks away.
        NPC npc = MakeInteractive<NPC>("NPC", new Vector3(0, 8), x => x.conversationList = new[] { "npc_basement_hello" });
        Interact(player, npc);
        GameObject bubble = Panel("PanelBubbleChat", npc);
        Assert.Equal("npc_basement_hello", bubble.GetComponent<PanelBubbleMessage>().text.text);
        WalkTo(player, new Vector3(0, -4));
        Assert.False(bubble.activeSelf);
    }

    [Fact]
    public void KillingTowserUnlocksItsAchievementWithATipAndTheBookShowsIt()
    {
        PlayerObject player = StartBasement();
        MakeTerrain();
        AchievementManager achievements = GameManager.GetManager<AchievementManager>();
        Assert.False(achievements.GetAchievement(AchievementType.kill_boss_towser));

        Kill(Spawn("Towser", new Vector3(4, 0)));
        Assert.True(achievements.GetAchievement(AchievementType.kill_boss_towser));
        UIUnlockManualTip tip = Object.FindObjectOfType<UIUnlockManualTip>();
        Assert.Equal("menu_label_achievementUnlockTip", tip.titleText.Term);
        Assert.Equal("achievement_title_kill_boss_towser", tip.nameText.Term);
        // The tip goes by itself after 4 s.
        EngineHost.Run(4.2f, Frame);
        Assert.False(tip.gameObject.activeSelf);

        // Steam is not running: the unlock is kept in the local store, which the book reads.
        Assert.True(NorbeVexPlayerPrefs.GetBool("ACHIEVEMENT_DATAkill_boss_towser", false));
        Assert.False(achievements.steam.GetAchievement("kill_boss_towser"));
        Interact(player, MakeInteractive<AchievementBook>("AchievementBook", new Vector3(-3, 0)));
        UIAchievement window = Object.FindObjectOfType<UIAchievement>();
        Assert.Equal((100f / window.stampPage.childCount).ToString("0"), window.coverProgressText.text);
    }

    [Fact]
    public void ThreeTowserKillsUnlockItsCompendiumEntry()
    {
        PlayerObject player = StartBasement();
        MakeTerrain();
        DataManager data = GameManager.GetManager<DataManager>();
        int unlockEvents = 0;
        EventDispatcher.Instance.AddListener<UnlockItemEvent>(e => unlockEvents++);

        Kill(Spawn("Towser", new Vector3(4, 0)));
        Kill(Spawn("Towser", new Vector3(4, 0)));
        Assert.Equal(2, data.GetCreatureDeadCount("monster_melonTowser"));
        Assert.False(data.IsManualItemUnlock("monster_melonTowser"));
        Assert.Equal(0, unlockEvents);

        Kill(Spawn("Towser", new Vector3(4, 0)));
        Assert.True(data.IsManualItemUnlock("monster_melonTowser"));
        Assert.Equal(1, unlockEvents);
        UIUnlockManualTip tip = Object.FindObjectOfType<UIUnlockManualTip>();
        Assert.Equal("menu_label_creatureUnlockTip", tip.titleText.Term);
        Assert.Equal("monster_melonTowser", tip.nameText.Term);
        // Each kill also counts for the weapon in the player's hand.
        Assert.Equal(3, data.GetWeaponKillCount(player.CurrentWeapon.keyName));

        // The compendium's boss page shows it unlocked, with its HP.
        Interact(player, MakeInteractive<ManualBook>("ManualBook", new Vector3(-3, 0)));
        UIManual manual = Object.FindObjectOfType<UIManual>();
        PressAxis("UINext", 1f);
        PressAxis("UINext", 1f);
        Assert.True(manual.scrollLists[2].itemList[0].IsUnlocked);
        Assert.Equal("monster_melonTowser", manual.enemyPanel.nameText.Term);
        Assert.Equal("1500", manual.enemyPanel.hpText.text);
    }

    // ---- hard-mode altar (HardModeAltar, HardModeStoneMan) ----

    [Fact]
    public void TheAltarIsDarkUntilTheFirstClearAndShowsTenStonesAfterADegreeSixClear()
    {
        PlayerObject player = StartBasement();
        HardModeAltar altar = MakeAltar();
        Assert.False(altar.activeStoneman.gameObject.activeSelf);
        Assert.False(altar.fxFire.gameObject.activeSelf);
        Interact(player, altar);
        Assert.Equal("npc_altar_off", Panel("PanelBubbleChat", altar).GetComponent<PanelBubbleMessage>().text.text);
        // Leaving the tent plays no tip at a dark altar.
        EventDispatcher.Instance.Raise(new ExitTentEvent());
        Assert.False(altar.GetComponent<PlayableDirector>().enabled);

        player = StartBasement();
        DataManager data = GameManager.GetManager<DataManager>();
        data.PassGame = true;
        data.PlusPassGameCount(6);
        altar = MakeAltar();
        Assert.True(altar.fxFire.gameObject.activeSelf);
        Assert.All(altar.stoneMans, x => Assert.True(x.gameObject.activeInHierarchy));
        Assert.Equal(altar.groups[2].stoneList[9].point.position, altar.stoneMans[9].transform.position);
        Interact(player, altar);
        Assert.Equal("npc_altar_active", Panel("PanelBubbleChat", altar).GetComponent<PanelBubbleMessage>().text.text);
        // The lit altar's tip plays the first time the players leave the tent, and only then.
        EventDispatcher.Instance.Raise(new ExitTentEvent());
        PlayableDirector tip = altar.GetComponent<PlayableDirector>();
        Assert.True(tip.enabled);
        tip.enabled = false;
        EventDispatcher.Instance.Raise(new ExitTentEvent());
        Assert.False(tip.enabled);
    }

    [Fact]
    public void PastFiveModesOneStarShowsTheCountAndTheLabelGrowsByPointTwoAMode()
    {
        PlayerObject player = StartBasement();
        DataManager data = GameManager.GetManager<DataManager>();
        data.PassGame = true;
        data.PlusPassGameCount(6);
        HardModeAltar altar = MakeAltar();
        Assert.Equal("X1.0", altar.numText.text);

        for (int i = 0; i < 7; i++)
            Interact(player, altar.stoneMans[i]);
        // 5 stars and 7 modes show "7" on the single star; 7 modes give 1 + 7 x 0.2.
        Assert.Equal(7, GameManager.GetManager<LogicManager>().HardModeDegree);
        Assert.True(altar.starPro.activeSelf);
        Assert.Equal("7", altar.starProNumText.text);
        Assert.All(altar.starArray, x => Assert.False(x.activeSelf));
        Assert.Equal("X2.4", altar.numText.text);
        Assert.Equal(7, altar.animator.GetInteger("ModeNum"));
        Assert.True(altar.doorFX.isPlaying);
    }

    [Fact]
    public void ModesStillSetWhenTheBasementIsBuiltAgainStayChosenIfTheirStoneStands()
    {
        PlayerObject player = StartBasement();
        DataManager data = GameManager.GetManager<DataManager>();
        LogicManager logic = GameManager.GetManager<LogicManager>();
        data.PassGame = true;
        data.PlusPassGameCount(0);
        // A previous altar chose Boom and SmallView; SmallView's stone is not among the first three.
        logic.SetHardModes(new List<GameMode> { new BoomGameMode(), new SmallViewGameMode() });

        HardModeAltar altar = MakeAltar();
        Assert.IsType<BoomGameMode>(Assert.Single(logic.GetHardModes()));
        Assert.True(altar.stoneMans[0].GetComponent<Animator>().GetBool("Enable"));
        Assert.Equal("X1.2", altar.numText.text);

        // Switching the last mode off: no modes, and the altar says so.
        Interact(player, altar.stoneMans[0]);
        Assert.Empty(logic.GetHardModes());
        Assert.False(altar.stoneMans[0].GetComponent<Animator>().GetBool("Enable"));
        Assert.Equal("X1.0", altar.numText.text);
        Assert.False(altar.doorFX.isPlaying);
        Assert.Equal("npc_altar_noMode", Panel("PanelBubbleChat", altar).GetComponent<PanelBubbleMessage>().text.text);
    }

    // ---- Boss Rush entrance (BossRushEntrance) ----

    [Fact]
    public void TheEntranceTalksUntilADegreeThreeClearThenWantsTenCoresAndACleanYes()
    {
        PlayerObject player = StartBasement();
        DataManager data = GameManager.GetManager<DataManager>();
        data.PlusPassGameCount(2);
        data.Core = 50;
        BossRushEntrance entrance = MakeBossRushEntrance();
        Interact(player, entrance);
        Assert.Equal("npc_bossRush_locked", Panel("PanelBubbleChat", entrance).GetComponent<PanelBubbleMessage>().text.text);
        Assert.Null(Object.FindObjectOfType<UIPopupWindow>());

        player = StartBasement();
        data = GameManager.GetManager<DataManager>();
        data.PlusPassGameCount(3);
        data.Core = 9;
        entrance = MakeBossRushEntrance();
        WalkTo(player, entrance.transform.position + new Vector3(0, -0.6f));
        // Near it: the price and the cores held.
        Assert.Equal("10", Panel("PanelCore", entrance).GetComponentInChildren<Text>().text);
        Assert.True(Object.FindObjectOfType<UICoreCounter>().gameObject.activeSelf);
        Assert.True(entrance.awardInfo.activeSelf);
        // Unlocked, it plays its tip when the players leave the tent.
        EventDispatcher.Instance.Raise(new ExitTentEvent());
        Assert.True(entrance.GetComponent<PlayableDirector>().enabled);
        // 9 cores are not enough: no question is asked.
        PressButton("Interaction");
        Assert.Null(Object.FindObjectOfType<UIPopupWindow>());

        // With 10, cancelling the question changes nothing.
        data.Core = 10;
        PressButton("Interaction");
        UIPopupWindow popup = Object.FindObjectOfType<UIPopupWindow>();
        Assert.True(popup.gameObject.activeSelf);
        string scene = SceneManager.GetActiveScene().name;
        PressButton("UICancel");
        Assert.False(popup.gameObject.activeSelf);
        EngineHost.Run(3f, Frame);
        Assert.Equal(scene, SceneManager.GetActiveScene().name);
        Assert.Equal(10, data.Core);
        Assert.False(entrance.cameraVirtual.activeSelf);
    }

    // ---- compendium (UIManual, UIManualList) ----

    [Fact]
    public void ACompendiumPageIsAGridThatRunsOnAcrossRowsAndStopsAtItsEnds()
    {
        PlayerObject player = StartBasement();
        Interact(player, MakeInteractive<ManualBook>("ManualBook", new Vector3(2, 0)));
        UIManual manual = Object.FindObjectOfType<UIManual>();
        UIManualList weapons = manual.scrollLists[0];
        // 4 weapons fit in a row of the 760-wide view (180 cells, 10 apart): rows 0-3, 4-7 and
        // 8-10. Left and up from the first entry stay there.
        PressAxis("UIHorizontal", -1f);
        PressAxis("UIVertical", 1f);
        Assert.Equal(0, weapons.index);
        // Down from the row above the shorter last row lands on the last entry.
        for (int i = 0; i < 3; i++)
            PressAxis("UIHorizontal", 1f);
        PressAxis("UIVertical", -1f);
        Assert.Equal(7, weapons.index);
        PressAxis("UIVertical", -1f);
        Assert.Equal(10, weapons.index);
        Assert.Equal("weapon_blunderbuss", weapons.itemList[10].weapon.Key);
        Assert.Same(weapons.itemList[10].transform, weapons.highlight.parent);
        // Right from the last entry stays there; up goes a whole row back.
        PressAxis("UIHorizontal", 1f);
        Assert.Equal(10, weapons.index);
        PressAxis("UIVertical", 1f);
        Assert.Equal(6, weapons.index);
        // The previous page from the first stays on the first.
        PressAxis("UINext", -1f);
        Assert.True(weapons.gameObject.activeSelf);
    }

    // ---- achievements (AchievementManager, OtherPlatform) ----

    [Fact]
    public void AtStartTheReconcileKeepsTheHigherProgressAndEveryUnlock()
    {
        TestGame.Reset();
        // The local store of an earlier session; Steam, not running, reads 0 and nothing held.
        NorbeVexPlayerPrefs.SetInt("ACHIEVEMENT_DATA_PROGRASSkill_apple_100", 45);
        NorbeVexPlayerPrefs.SetBool("ACHIEVEMENT_DATAclear_normal_mode", true);
        AchievementManager achievements = GameManager.GetManager<AchievementManager>();
        Assert.False(SteamManager.Initialized);

        // The managers' start reconciled once; the Basement does it again when it wakes.
        achievements.ReadAchievementFromPlatform();
        Assert.Equal(45, achievements.GetAchievementProgress(AchievementType.kill_apple_100));
        Assert.True(achievements.GetAchievement(AchievementType.clear_normal_mode));
        Assert.Equal(0, achievements.steam.GetAchievementProgress("kill_apple_100"));
        Assert.False(achievements.steam.GetAchievement("clear_normal_mode"));
    }

    [Fact]
    public void KillCountersUnlockAtTheirTargetAndKeepCountingWithoutASecondTip()
    {
        StartBasement();
        MakeTerrain();
        AchievementManager achievements = GameManager.GetManager<AchievementManager>();
        NorbeVexPlayerPrefs.SetInt("ACHIEVEMENT_DATA_PROGRASSkill_apple_100", 98);

        Kill(Spawn("Ahpple", new Vector3(4, 0)));
        Assert.Equal(99, achievements.GetAchievementProgress(AchievementType.kill_apple_100));
        Assert.False(achievements.GetAchievement(AchievementType.kill_apple_100));
        Assert.Null(Object.FindObjectOfType<UIUnlockManualTip>());
        Kill(Spawn("Ahpple", new Vector3(4, 0)));
        Assert.True(achievements.GetAchievement(AchievementType.kill_apple_100));
        UIUnlockManualTip tip = Object.FindObjectOfType<UIUnlockManualTip>();
        Assert.Equal("achievement_title_kill_apple_100", tip.nameText.Term);

        EngineHost.Run(4.2f, Frame);
        Kill(Spawn("Ahpple", new Vector3(4, 0)));
        Assert.Equal(101, achievements.GetAchievementProgress(AchievementType.kill_apple_100));
        Assert.False(tip.gameObject.activeSelf);
    }

    [Fact]
    public void ClearsUnlockByModeAndCharacterAndHardModeDegreesAddUp()
    {
        StartBasement();
        LogicManager logic = GameManager.GetManager<LogicManager>();
        AchievementManager achievements = GameManager.GetManager<AchievementManager>();
        logic.SetHardModes(new List<GameMode> { new BoomGameMode(), new DebuffWhenHurtGameMode(), new FasterGameMode(),
            new PoisonGameMode(), new SineBulletGameMode(), new HpUpGameMode() });

        // A Boss Rush clear awards none of these.
        logic.StartGame(true);
        logic.GameFinish(true);
        Assert.False(achievements.GetAchievement(AchievementType.clear_hard_mode_3));
        Assert.False(achievements.GetAchievement(AchievementType.clear_alpha));

        // A clear at degree 6 unlocks the degree 3 and 6 clears, not 10 and not the normal clear.
        logic.StartGame();
        logic.GameFinish();
        Assert.True(achievements.GetAchievement(AchievementType.clear_hard_mode_3));
        Assert.True(achievements.GetAchievement(AchievementType.clear_hard_mode_6));
        Assert.False(achievements.GetAchievement(AchievementType.clear_hard_mode_10));
        Assert.False(achievements.GetAchievement(AchievementType.clear_normal_mode));
        Assert.True(achievements.GetAchievement(AchievementType.clear_alpha));
        Assert.False(achievements.GetAchievement(AchievementType.clear_duo));
    }

    // ---- compendium unlocks (DataManager.OnCreatureDeadBefore) ----

    [Fact]
    public void CommonEnemiesAndTheWeaponInHandUnlockAtTheTwentiethKill()
    {
        PlayerObject player = StartBasement();
        MakeTerrain();
        DataManager data = GameManager.GetManager<DataManager>();
        AchievementManager achievements = GameManager.GetManager<AchievementManager>();
        string weapon = player.CurrentWeapon.keyName;
        // A count the Steam side once held: a count set from the game only ever raises it.
        NorbeVexPlayerPrefs.SetInt("ACHIEVEMENT_DATA_PROGRASSunlock_weapon_40", 7);

        for (int i = 0; i < 19; i++)
            Kill(Spawn("Whatmelon", new Vector3(4, 0)));
        Assert.False(data.IsManualItemUnlock("monster_whatmelon"));
        Assert.False(data.IsManualItemUnlock(weapon));
        Assert.Equal(19, data.GetWeaponKillCount(weapon));

        Kill(Spawn("Whatmelon", new Vector3(4, 0)));
        Assert.True(data.IsManualItemUnlock("monster_whatmelon"));
        Assert.True(data.IsManualItemUnlock(weapon));
        Assert.Equal(1, data.GetManualWeaponUnlockCount());
        Assert.Equal(7, achievements.GetAchievementProgress(AchievementType.unlock_weapon_40));
        Assert.Equal(1, achievements.GetAchievementProgress(AchievementType.unlock_enemy_all));
        // The weapon's tip came last.
        Assert.Equal(weapon, Object.FindObjectOfType<UIUnlockManualTip>().nameText.Term);
    }

    [Fact]
    public void OnlyKillsCountAndAMinionsKillCreditsNoWeapon()
    {
        PlayerObject player = StartBasement();
        MakeTerrain();
        DataManager data = GameManager.GetManager<DataManager>();
        string weapon = player.CurrentWeapon.keyName;
        var towser = (BossTowserObject)Spawn("Towser", new Vector3(4, 0));
        // The jump attack calls up 5 to 8 minions.
        towser.SummonMinion();
        CreatureObject[] minions = System.Array.FindAll(Object.FindObjectsOfType<CreatureObject>(), x => x.isMinoin);
        Assert.InRange(minions.Length, 5, 8);

        Kill(minions[0]);
        Assert.Equal(1, data.GetCreatureDeadCount("monster_melonMinion"));
        Assert.Equal(0, data.GetWeaponKillCount(weapon));

        // Killing Towser takes its minions with it, which are not kills.
        Kill(towser);
        Assert.All(minions, x => Assert.False(x.isAlive));
        Assert.Equal(1, data.GetCreatureDeadCount("monster_melonMinion"));
        Assert.Equal(1, data.GetCreatureDeadCount("monster_melonTowser"));
        Assert.Equal(1, data.GetWeaponKillCount(weapon));
    }

    // ---- the Basement ----

    /// <summary>
    /// The Basement as a run is being prepared in it: the host started as BasementScene.Start
    /// does, and Alpha made as the character selection makes a player. SplashScene's part (the
    /// Rewired input manager) comes first.
    /// </summary>
    static PlayerObject StartBasement()
    {
        TestGame.Reset();
        Object.DontDestroyOnLoad(Object.Instantiate(Resources.Load<GameObject>("InputManager")));
        LogicManager logic = GameManager.GetManager<LogicManager>();
        NetworkManager.singleton.maxConnections = 1;
        NetworkManager.singleton.StartHost();
        Assert.True(EngineHost.RunUntil(() => ClientManager.Instance != null && JRNetworkManager.Instance.IsClientsReady, 1f));
        PlayerObject player = logic.CreatePlayer(0, Character.player_alpha).GetComponent<PlayerObject>();
        logic.PrepairGame();
        EngineHost.Step(Frame);
        return player;
    }

    /// <summary>
    /// A scene object with its sprite and the fields the scene sets, spawned as Mirror spawns the
    /// objects of a loaded scene.
    /// </summary>
    static T MakeInteractive<T>(string name, Vector3 position, System.Action<T> setFields = null) where T : Component
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        go.transform.position = position;
        go.AddComponent<SpriteRenderer>();
        T component = go.AddComponent<T>();
        setFields?.Invoke(component);
        go.SetActive(true);
        NetworkServer.Spawn(go);
        EngineHost.Step(Frame);
        return component;
    }

    /// <summary>
    /// The hard-mode altar as the Basement holds it: ten stone men under the altar's stand, in
    /// the three layouts of 3, 6 and 10 stones, 3 units apart on a row above the player.
    /// </summary>
    static HardModeAltar MakeAltar()
    {
        GameObject go = new GameObject("HardModeAltar");
        go.SetActive(false);
        go.transform.position = new Vector3(0, 6);
        go.AddComponent<SpriteRenderer>();
        go.AddComponent<PlayableDirector>().enabled = false;
        HardModeAltar altar = go.AddComponent<HardModeAltar>();
        altar.conversationList = new[] { "npc_altar_off" };
        altar.activeConversationList = new[] { "npc_altar_active" };
        altar.offConversationList = new[] { "npc_altar_noMode" };
        altar.animator = go.AddComponent<Animator>();
        altar.activeStoneman = Child(go, "ActiveStoneman").transform;
        altar.fxFire = Child(go, "FxFire").AddComponent<ParticleSystem>();
        altar.doorFX = Child(go, "DoorFX").AddComponent<ParticleSystem>();
        altar.starArray = new GameObject[5];
        for (int i = 0; i < altar.starArray.Length; i++)
            altar.starArray[i] = Child(go, "Star" + i);
        altar.starPro = Child(go, "StarPro");
        altar.starProNumText = Child(altar.starPro, "Num").AddComponent<TextMeshProUGUI>();
        altar.numText = Child(go, "Num").AddComponent<TextMeshProUGUI>();

        altar.stoneMans = new HardModeStoneMan[10];
        var points = new Transform[10];
        for (int i = 0; i < 10; i++)
        {
            GameObject stone = Child(altar.activeStoneman.gameObject, "StoneMan" + i);
            stone.AddComponent<SpriteRenderer>();
            stone.AddComponent<Animator>();
            altar.stoneMans[i] = stone.AddComponent<HardModeStoneMan>();
            points[i] = Child(go, "Point" + i).transform;
            points[i].position = new Vector3(-15 + 3 * i, 0);
        }
        altar.groups = new StoneGroup[3];
        int[] sizes = { 3, 6, 10 };
        for (int g = 0; g < 3; g++)
        {
            altar.groups[g] = new StoneGroup { stoneList = new StonePos[sizes[g]] };
            for (int i = 0; i < sizes[g]; i++)
                altar.groups[g].stoneList[i] = new StonePos { stone = altar.stoneMans[i].gameObject, point = points[i] };
        }

        go.SetActive(true);
        NetworkServer.Spawn(go);
        EngineHost.Run(0.2f, Frame);
        return altar;
    }

    /// <summary>
    /// The Boss Rush entrance as the Basement holds it; it reads the clears when it wakes.
    /// </summary>
    static BossRushEntrance MakeBossRushEntrance()
    {
        GameObject go = new GameObject("BossRushEntrance");
        go.SetActive(false);
        go.transform.position = new Vector3(3, 0);
        go.AddComponent<SpriteRenderer>();
        go.AddComponent<Animator>();
        go.AddComponent<PlayableDirector>().enabled = false;
        BossRushEntrance entrance = go.AddComponent<BossRushEntrance>();
        entrance.unactiveChats = new[] { "npc_bossRush_locked" };
        entrance.cameraVirtual = Child(go, "CameraVirtual");
        entrance.cameraVirtual.SetActive(false);
        entrance.awardInfo = Child(go, "AwardInfo");
        go.SetActive(true);
        NetworkServer.Spawn(go);
        EngineHost.Run(0.2f, Frame);
        return entrance;
    }

    static Piano MakePiano(Vector3 position)
    {
        return MakeInteractive<Piano>("Piano", position, piano =>
        {
            piano.ui = Child(piano.gameObject, "UI");
            piano.cameraVirtual = Child(piano.gameObject, "CameraVirtual");
            piano.enterClip = Resources.Load<AudioClip>("Audio/BGM/piano");
            piano.lastClip = Resources.Load<AudioClip>("Audio/BGM/radio");
            piano.pos = new Vector3(-8, 2);
        });
    }

    /// <summary>
    /// The chair with a resting figure for Alpha and one for Ponpon.
    /// </summary>
    static RestChair MakeRestChair(Vector3 position)
    {
        return MakeInteractive<RestChair>("RestChair", position, chair =>
        {
            chair.characters = new[]
            {
                new Character_RestChair { character = Character.player_alpha, restGO = Child(chair.gameObject, "RestAlpha") },
                new Character_RestChair { character = Character.player_ponpon, restGO = Child(chair.gameObject, "RestPonpon") },
            };
        });
    }

    /// <summary>
    /// The panel of this kind the UI manager shows for the owner.
    /// </summary>
    static GameObject Panel(string key, InteractiveObject owner)
    {
        var panels = (Dictionary<(string, InteractiveObject), GameObject>)typeof(UIManager)
            .GetField("panels", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .GetValue(GameManager.GetManager<UIManager>());
        return panels[(key, owner)];
    }

    static void WalkTo(PlayerObject player, Vector3 position)
    {
        player.transform.position = position;
        EngineHost.Run(0.2f, Frame);
    }

    /// <summary>
    /// The Basement's floor: a grid tagged Terrain whose tilemap covers the room.
    /// </summary>
    static void MakeTerrain()
    {
        GameObject terrain = new GameObject("Terrain");
        terrain.tag = "Terrain";
        terrain.AddComponent<Grid>();
        Tilemap tilemap = Child(terrain, "Tilemap").AddComponent<Tilemap>();
        typeof(Tilemap).GetField("m_Origin", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(tilemap, new Vector3Int(-20, -10, 0));
        typeof(Tilemap).GetField("m_Size", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(tilemap, new Vector3Int(40, 20, 1));
    }

    /// <summary>
    /// An enemy made as the room's spawners make one.
    /// </summary>
    static CreatureObject Spawn(string prefab, Vector3 position)
    {
        return EnemySpawn.CreateEnemy(prefab, position).GetComponent<CreatureObject>();
    }

    /// <summary>
    /// The player's weapon hits the creature for all its HP and shield.
    /// </summary>
    static void Kill(CreatureObject creature)
    {
        creature.OnDamage(new DamageInfo { faction = Faction.Player, damage = creature.CurrentHp + creature.CurrentShield });
        EngineHost.Step(Frame);
    }

    static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    /// <summary>
    /// The player walks up to the object and presses and releases Interaction.
    /// </summary>
    static void Interact(PlayerObject player, Component target)
    {
        player.transform.position = target.transform.position + new Vector3(0, -0.6f);
        EngineHost.Run(0.2f, Frame);
        PressButton("Interaction");
    }

    /// <summary>
    /// Presses and releases the button, after the windows' 0.2 s input pace has passed.
    /// </summary>
    static void PressButton(string action)
    {
        EngineHost.Run(0.25f, Frame);
        EngineHost.SetButton(0, action, true);
        EngineHost.Run(0.1f, Frame);
        EngineHost.SetButton(0, action, false);
        EngineHost.Run(0.1f, Frame);
    }

    /// <summary>
    /// Pushes the axis for a frame, after the windows' 0.2 s input pace has passed.
    /// </summary>
    static void PressAxis(string action, float value)
    {
        EngineHost.Run(0.25f, Frame);
        EngineHost.SetAxis(0, action, value);
        EngineHost.Step(Frame);
        EngineHost.Step(Frame);
        EngineHost.SetAxis(0, action, 0f);
        EngineHost.Step(Frame);
    }
}
