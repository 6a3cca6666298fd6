using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Mirror;
using NorbeVex;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Tilemaps;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The fighting jobs: fighting, combat rooms and bosses, special rooms, the pause menu, the
/// tutorial, LAN hosting and joining, and the debug hotkeys. Scenes are not written, so a test
/// creates what the room's scene would hold (a floor tagged Terrain, exits, spawn groups, ...).
/// Behavior Designer trees are content and are not written, so enemies do not act: a test hurts
/// them directly, as a player's hit would.
/// </summary>
public class FightJobTests
{
    const float Frame = 1f / 30f;

    // ---------------------------------------------------------------- fight

    [Fact]
    public void MoveAimShootReloadSwitchMeleeDodgeAndUseAGadget()
    {
        StartHost();
        CreateFloor();
        PlayerObject player = CreatePlayer(Character.player_emy);
        var gun = Assert.IsAssignableFrom<RangedWeapon>(player.CurrentWeapon);

        // Move: a full tilt is 4 units a second.
        Hold(0, "Horizontal", 0.5f);
        Assert.Equal(2f, player.transform.position.x, 1);

        // Aim with the mouse at an enemy and shoot: a bullet leaves the magazine and hits.
        CreatureObject enemy = EnemySpawn.CreateEnemy(EnemyType.Whatmelon, new Vector2(7, 0), false, false).GetComponent<CreatureObject>();
        EngineHost.MousePosition = Camera.main.WorldToScreenPoint(enemy.Center.position);
        Click(0, "Attack");
        EngineHost.Run(0.5f, Frame);
        Assert.True(player.faceDirection.x > 0.9f);
        int shot = gun.MagazineCapacity - gun.bulletRemains;
        Assert.InRange(shot, 1, 4);
        Assert.True(enemy.CurrentHp < 60f);

        // Reload: the magazine is full again once the reload time has passed.
        Press(0, "Prepair");
        Assert.Equal(gun.MagazineCapacity - shot, gun.bulletRemains);
        EngineHost.Run(gun.ReloadTime + 0.1f, Frame);
        Assert.Equal(gun.MagazineCapacity, gun.bulletRemains);

        // A sword picked up goes to the hand; Switch swaps back and forth.
        PickUpWeapon(player, 1003);
        Weapon sword = Assert.IsAssignableFrom<MeleeWeapon>(player.CurrentWeapon);
        Press(0, "Switch");
        Assert.Same(gun, player.CurrentWeapon);
        Press(0, "Switch");
        Assert.Same(sword, player.CurrentWeapon);

        // Melee reaches only a near enemy: a swing from 5 units misses, from 2 units hits.
        float hp = enemy.CurrentHp;
        Click(0, "Attack");
        EngineHost.Run(0.5f, Frame);
        Assert.Equal(hp, enemy.CurrentHp);
        Walk(player, enemy.transform.position + Vector3.left * 2);
        Click(0, "Attack");
        EngineHost.Run(0.5f, Frame);
        Assert.True(enemy.CurrentHp < hp);

        // Dodge: costs one energy, dashes 4 units along the move in 0.3 s, and cannot be hurt
        // meanwhile.
        EngineHost.SetAxis(0, "Horizontal", -1);
        EngineHost.Step(Frame);
        float energy = player.currentEnergy;
        Vector3 before = player.transform.position;
        Press(0, "MinorSkill");
        EngineHost.SetAxis(0, "Horizontal", 0);
        Assert.Equal(energy - GlobalConstant.Setting_DodgeEnergyOnce, player.currentEnergy, 1);
        Assert.False(player.CanHurt);
        EngineHost.Run(0.4f, Frame);
        Assert.True(player.CanHurt);
        Assert.InRange(before.x - player.transform.position.x, 4f, 4.5f);

        // Gadget: Emy's tracker makes her weapons home in for a while, then waits for its
        // cooldown.
        Assert.True(player.currentSkill.CanUse());
        Press(0, "MainSkill");
        Assert.True(player.ContainBuff<BuffSetupWeaponAutoTrack>());
        Assert.False(player.currentSkill.CanUse());
    }

    // ---------------------------------------------------------------- combat rooms, bosses

    [Fact]
    public void ACombatRoomLocksForItsWavesAndOpensOnceCleared()
    {
        StartHost();
        CreateFloor();
        RoomExit exit = CreateExit();
        // A rock stands on the first spawn point.
        new GameObject("Rock").AddComponent<BoxCollider2D>().transform.position = new Vector3(-3, 2, 0);
        CreateSpawnGroup(new[] { EnemyType.Whatmelon, EnemyType.Whatmelon }, new[] { EnemyType.Whatmelon });
        var logic = GameManager.GetManager<LogicManager>();

        // The first wave appears at once, its first foe beside the rock, and the exit closes.
        Assert.True(EngineHost.RunUntil(() => logic.monsterList.Count == 2, 1f, Frame));
        Assert.DoesNotContain(logic.monsterList, monster => monster.transform.position == new Vector3(-3, 2, 0));
        Assert.False(exit.GetComponent<BoxCollider2D>().isTrigger);
        Assert.True(FindActive("UIEnemyRader"));

        // Clearing it brings the second wave; clearing that opens the exit with the clear effect.
        foreach (CreatureObject monster in logic.monsterList.ToArray())
            Hurt(monster, 100);
        Assert.True(EngineHost.RunUntil(() => logic.monsterList.Count == 0, 1f, Frame));
        Assert.True(EngineHost.RunUntil(() => logic.monsterList.Count == 1, 3f, Frame));
        Assert.False(exit.GetComponent<BoxCollider2D>().isTrigger);
        EngineHost.Run(1.5f, Frame);
        Hurt(logic.monsterList[0], 100);
        Assert.True(EngineHost.RunUntil(() => exit.GetComponent<BoxCollider2D>().isTrigger, 1f, Frame));
        Assert.True(FindActive("AreaClear"));
        Assert.False(FindActive("UIEnemyRader"));
    }

    [Fact]
    public void ABossHoldsTheRoomAndLeavesItsProChestWhenKilled()
    {
        StartHost();
        CreateFloor();
        PlayerObject player = CreatePlayer(Character.player_alpha);
        var level = GameManager.GetManager<LevelManager>();
        level.GenerateMap(LevelCategory.Forest);
        level.CurrentRoom = level.Map.nodes.Values.First(n => n.type == RoomCategory.Boss);
        RoomExit exit = CreateExit();

        // The room's boss wakes when the camera has found it.
        GameObject bossGO = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Enemy/Towser"), new Vector3(0, 5, 0), Quaternion.identity);
        NetworkServer.Spawn(bossGO);
        var boss = bossGO.GetComponent<BossObject>();
        boss.Active();
        EngineHost.Step(Frame);
        Assert.False(exit.GetComponent<BoxCollider2D>().isTrigger);
        var bar = UnityEngine.Object.FindObjectOfType<UIBossHp>();
        Assert.NotNull(bar);
        Assert.True(player.ContainBuff<BuffBossWithoutBeHurt>());
        Assert.False(boss.chest.activeSelf);

        // The 600 wide bar narrows with the boss's HP.
        Hurt(boss, boss.HpMax / 2);
        Assert.True(boss.CurrentHp < boss.HpMax);
        Assert.Equal(600f * boss.HpRatio, bar.hpBar.rectTransform.sizeDelta.x, 1);

        Hurt(boss, boss.HpMax);
        Assert.True(EngineHost.RunUntil(() => exit.GetComponent<BoxCollider2D>().isTrigger, 2f, Frame));
        Assert.True(boss.chest.activeSelf);
        Assert.True(FindActive("AreaClear"));
        Assert.True(bar == null);
        // The player was never hit, so the no-hurt bonus is settled and the buff removed.
        Assert.False(player.ContainBuff<BuffBossWithoutBeHurt>());
    }

    // ---------------------------------------------------------------- special rooms

    [Fact]
    public void SpecialRoomsShowOneOfTheirVariants()
    {
        StartHost();
        var level = GameManager.GetManager<LevelManager>();
        level.GenerateMap(LevelCategory.Forest);

        // An unknown room keeps exactly one of its four variants.
        GameObject unknown = CreateRoom<UnknownRoom>("UnknownRoom", 4, (room, variants) => room.rooms = variants);
        // A chest room shows one of its two chest variants, never the NPC.
        level.CurrentRoom = new RoomNode(new Vector3Int(9, 9, 0)) { type = RoomCategory.Chest };
        GameObject chestRoom = CreateRoom<NpcOrChestRoom>("NpcOrChestRoom", 3, (room, variants) => room.rooms = variants);
        // With no timed task on the floor, a monument room is a shop.
        level.MonumentTimeTask = null;
        GameObject monument = CreateRoom<MonumentRoom>("MonumentRoom", 2, (room, variants) => { room.shop = variants[0]; room.timeTask = variants[1]; });
        EngineHost.Run(0.2f, Frame);

        Assert.Equal(1, Children(unknown).Count(c => c.activeSelf));
        Assert.False(Children(chestRoom)[0].activeSelf);
        Assert.Equal(1, Children(chestRoom).Count(c => c.activeSelf));
        Assert.True(Children(monument)[0].activeSelf);
        Assert.False(Children(monument)[1].activeSelf);
    }

    [Fact]
    public void ATimedMonumentRoomReachedLateShowsOnlyItsNote()
    {
        StartHost();
        var level = GameManager.GetManager<LevelManager>();
        level.GenerateMap(LevelCategory.Forest);
        MonumentTimeTask task = level.GetMonumentTimeTask();
        Assert.NotNull(task);
        // Each Normal or Elite room on the way gives 30 to 50 seconds.
        Assert.InRange(task.RemainTime, 30f, 50f * 10);

        EngineHost.Run(task.RemainTime + 0.5f, 0.5f);
        var go = new GameObject("MonumentTimeRoom");
        go.SetActive(false);
        go.AddComponent<NetworkIdentity>();
        var room = go.AddComponent<MonumentTimeRoom>();
        room.baseList = new CenterShow[0];
        room.paperTip = Child(go, "PaperTip", false);
        go.SetActive(true);
        EngineHost.Run(0.2f, Frame);

        Assert.True(task.IsOver);
        Assert.False(task.IsFinish);
        Assert.True(room.paperTip.activeSelf);
    }

    [Fact]
    public void ATrapCageRunsItsWavesThenFreesTheNpcAndAPrisonCageBreaks()
    {
        StartHost();
        CreateFloor();
        PlayerObject player = CreatePlayer(Character.player_alpha);
        var logic = GameManager.GetManager<LogicManager>();
        var lootManager = GameManager.GetManager<LootManager>();

        TrapCage trap = CreateTrapCage(new Vector3Int(1, 0, 0), 0);
        Assert.True(EngineHost.RunUntil(() => trap.CanInteractive(player), 1f, Frame));

        // The first interaction lifts the cage and starts the waves: one easy wave, then the
        // cage unlocks.
        Interact(player, trap);
        Assert.True(EngineHost.RunUntil(() => logic.monsterList.Count == 1, 2f, Frame));
        Assert.False(trap.CanInteractive(player));
        EngineHost.Run(2f, Frame);
        foreach (CreatureObject monster in logic.monsterList.ToArray())
            Hurt(monster, 100);
        Assert.True(EngineHost.RunUntil(() => trap.CanInteractive(player), 1f, Frame));
        Assert.Empty(logic.monsterList);

        // The second interaction starts the rescue; when the cage's animation reports it, the
        // freed NPC drops the prize (here coins).
        int coins = NorbeVex.Coin.CoinList.Count;
        Interact(player, trap);
        trap.GetComponentInChildren<NPCPrison>().Rescue();
        Assert.True(NorbeVex.Coin.CoinList.Count > coins);

        // A breakable cage frees what it holds.
        var cageGO = new GameObject("Cage");
        cageGO.SetActive(false);
        cageGO.AddComponent<NetworkIdentity>();
        var cage = cageGO.AddComponent<Cage>();
        cage.lockObject = Child(cageGO, "Lock", true);
        cage.releaseObject = Child(cageGO, "Captive", true);
        cageGO.SetActive(true);
        Assert.False(cage.releaseObject.activeSelf);
        cage.Breaking(Vector2.right);
        EngineHost.Step(Frame);
        Assert.True(cage.releaseObject.activeSelf);
        Assert.True(cage.lockObject == null);
    }

    // ---------------------------------------------------------------- pause

    [Fact]
    public void TheMenuButtonPausesTheGameAndThePauseMenuResumesOpensTheSettingsOrSavesAndQuits()
    {
        string dir = StartHost();
        var logic = GameManager.GetManager<LogicManager>();
        var ui = GameManager.GetManager<UIManager>();
        PlayerObject player = CreatePlayer(Character.player_alpha);

        Press(0, "Menu");
        Assert.IsType<UIPause>(ui.TopUI);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(player.GetComponent<PlayerController>().isDisableValue);

        // Continue (the first button) closes the menu and play goes on.
        EngineHost.Run(0.3f, Frame);
        Push(0, "UIVertical", -1);
        Press(0, "UISubmit");
        Assert.True(EngineHost.RunUntil(() => ui.TopUI == null, 1f, Frame));
        Assert.Equal(1f, Time.timeScale);
        Assert.False(player.GetComponent<PlayerController>().isDisableValue);

        // Opens the menu and picks its button at this place, pushing down from none selected.
        void PickPauseButton(int place)
        {
            Press(0, "Menu");
            EngineHost.Run(0.3f, Frame);
            for (int i = 0; i < place; i++)
            {
                Push(0, "UIVertical", -1);
                EngineHost.Run(0.2f, Frame);
            }
            Press(0, "UISubmit");
        }

        // Settings (the fifth) opens the settings over the menu, without the staff tab during a
        // run; closing them goes back to the menu.
        PickPauseButton(5);
        var settings = Assert.IsType<UISettings>(ui.TopUI);
        Assert.False(settings.categoryHighlights[3].transform.parent.gameObject.activeSelf);
        EngineHost.Run(0.3f, Frame);
        Press(0, "UICancel");
        Assert.IsType<UIPause>(ui.TopUI);
        EngineHost.Run(0.3f, Frame);
        Press(0, "UICancel");
        Assert.True(EngineHost.RunUntil(() => ui.TopUI == null, 1f, Frame));

        // Save and quit (the fourth) ends the run without a game over: the round the last room
        // exit saved is written, and the game goes back to the Basement.
        GameManager.GetManager<DataManager>().SaveRound();
        PickPauseButton(4);
        Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == "Basement", 3f, Frame));
        Assert.True(logic.IsGameOver());
        Assert.Equal(1f, Time.timeScale);
        Assert.True(File.Exists(Path.Combine(dir, "ROUND_DATA.sav")));
        Assert.True(GameManager.GetManager<DataManager>().IsRoundExist);
    }

    // ---------------------------------------------------------------- tutorial

    [Fact]
    public void TheTutorialOpensEachDoorOnceItsLessonIsDone()
    {
        StartHost();
        CreateFloor();
        var logic = GameManager.GetManager<LogicManager>();
        PlayerObject player = CreatePlayer(Character.player_emy, prepairOnly: true);
        Guide guide = CreateGuide();
        Animator door(int i) => guide.doors[i];

        // Entering the start area opens the first door.
        Walk(player, guide.start.position);
        Assert.False(door(0).GetBool("IsLock"));
        Assert.True(door(1).GetBool("IsLock"));

        // Room 1 (Attack): its enemy must fall.
        Walk(player, guide.triggers[0].position);
        Assert.True(door(0).GetBool("IsLock"));
        Assert.True(EngineHost.RunUntil(() => logic.monsterList.Count == 1, 1f, Frame));
        Hurt(logic.monsterList[0], 100);
        Assert.True(EngineHost.RunUntil(() => !door(1).GetBool("IsLock"), 1f, Frame));

        // Room 2 (MinorSkill): reach its far side.
        Walk(player, guide.triggers[1].position);
        Assert.True(door(2).GetBool("IsLock"));
        Walk(player, guide.exit2.position);
        Assert.False(door(2).GetBool("IsLock"));

        // Room 3 (MainSkill): use the gadget and beat the dummy.
        Walk(player, guide.triggers[2].position);
        Press(0, "MainSkill");
        Assert.True(door(3).GetBool("IsLock"));
        Hurt(guide.dummy, 1000);
        Assert.True(EngineHost.RunUntil(() => !door(3).GetBool("IsLock"), 1f, Frame));

        // Room 4 (Interaction, Switch): pick up the weapon on the floor, then switch.
        Walk(player, guide.triggers[3].position);
        PickUpWeapon(player, 1003);
        Assert.True(door(4).GetBool("IsLock"));
        Press(0, "Switch");
        Assert.False(door(4).GetBool("IsLock"));

        // Room 5: its wave must fall; then a chest appears.
        Walk(player, guide.triggers[4].position);
        Assert.True(EngineHost.RunUntil(() => logic.monsterList.Count == 1, 3f, Frame));
        EngineHost.Run(1.5f, Frame);
        Hurt(logic.monsterList[0], 100);
        Assert.True(EngineHost.RunUntil(() => !door(5).GetBool("IsLock"), 1f, Frame));
        Assert.NotNull(UnityEngine.Object.FindObjectsOfType<TreasureChest>().FirstOrDefault(c => c.gameObject.activeInHierarchy));

        // Room 6 (Map): open the map once.
        Walk(player, guide.triggers[5].position);
        Assert.True(door(6).GetBool("IsLock"));
        Press(0, "Map");
        Press(0, "Map");
        EngineHost.Step(Frame);
        Assert.False(door(6).GetBool("IsLock"));

        // Leaving the tutorial marks it passed.
        UnityEngine.Object.Destroy(guide.script.gameObject);
        EngineHost.Step(Frame);
        Assert.True(GameManager.GetManager<DataManager>().PassGuide);
    }

    // ---------------------------------------------------------------- LAN

    [Fact]
    public void HostingALanGameStartsAHostForTwoAndWaitsForTheSecondPlayer()
    {
        StartHost();
        NetworkManager.singleton.StopHost();
        EngineHost.Step(Frame);
        LanScene lan = CreateLanScene();
        Assert.False(NetworkServer.active);

        // Host is the first button.
        EngineHost.Run(0.3f, Frame);
        Press(0, "UISubmit");
        Assert.True(NetworkServer.active);
        Assert.Equal(2, NetworkManager.singleton.maxConnections);
        Assert.True(lan.host.gameObject.activeSelf);
        Assert.False(lan.menu.activeSelf);
        Assert.True(lan.host.ipText.gameObject.activeSelf);
        Assert.Equal(UILANGame.GetLocalIpCode(), lan.host.ipText.text);

        // The host's own slot is ready; alone, the host cannot start.
        EngineHost.Run(0.2f, Frame);
        Assert.True(lan.receiver.playerStatuses[0].isReady);
        Assert.False(lan.receiver.playerStatuses[1].isReady);
        Assert.False(lan.receiver.IsReady);
        var slots = lan.host.GetComponentsInChildren<UILANHostPlayerStatus>(true);
        Assert.True(slots[0].ready.activeSelf);
        Assert.False(slots[1].ready.activeSelf);
    }

    [Fact]
    public void JoiningALanGameByAddressShowsThatItCannotConnect()
    {
        StartHost();
        NetworkManager.singleton.StopHost();
        EngineHost.Step(Frame);
        LanScene lan = CreateLanScene();

        // Join is the second button; its page finds no rooms.
        EngineHost.Run(0.3f, Frame);
        Push(0, "UIHorizontal", 1);
        EngineHost.Run(0.3f, Frame);
        Press(0, "UISubmit");
        Assert.True(lan.join.gameObject.activeSelf);

        // The IP page, with a typed loopback address (no other machine is ever contacted).
        EngineHost.Run(0.3f, Frame);
        Push(0, "UIVertical", -1);
        EngineHost.Run(0.3f, Frame);
        Press(0, "UISubmit");
        Assert.True(lan.join.ipPanel.activeSelf);
        lan.join.ipInput.GetComponent<InputField>().text = "127.0.0.1";
        EngineHost.Run(0.3f, Frame);
        Push(0, "UIVertical", -1);
        EngineHost.Run(0.3f, Frame);
        Press(0, "UISubmit");

        // The connection is refused: the "can't connect" message shows and play does not start.
        EngineHost.Run(0.2f, Frame);
        var message = UnityEngine.Object.FindObjectOfType<UIMessageWindow>();
        Assert.NotNull(message);
        Assert.True(message.gameObject.activeSelf);
        Assert.Equal("menu_label_network_cantConnect", message.mainText.text);
        Assert.False(NetworkClient.active);
        Assert.False(lan.host.gameObject.activeSelf);
    }

    // ---------------------------------------------------------------- debug hotkeys

    [Fact]
    public void DebugHotkeysJumpToALevelAndItsBossRoomOnlyWhenTestingIsEnabled()
    {
        StartHost();
        PlayerObject player = CreatePlayer(Character.player_alpha, prepairOnly: true);
        var level = GameManager.GetManager<LevelManager>();
        var logic = GameManager.GetManager<LogicManager>();
        try
        {
            // Without the test switch (which a probe of the studio's LAN sets; never run here)
            // F8 does nothing.
            SCTest.IsEnable = false;
            TapKey(KeyCode.F8);
            Assert.False(logic.IsGameStart());

            SCTest.IsEnable = true;
            TapKey(KeyCode.F8);
            Assert.True(logic.IsGameStart());
            Assert.Equal(LevelCategory.Forest, level.LevelType);
            string start = level.CurrentRoom.sceneName;
            Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == start && !SceneStorageManager.SharedInstance.IsLoading, 3f, Frame));

            TapKey(KeyCode.F12);
            Assert.Equal(RoomCategory.Boss, level.CurrentRoom.type);
            string boss = level.CurrentRoom.sceneName;
            Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == boss, 3f, Frame));
        }
        finally
        {
            SCTest.IsEnable = false;
        }
    }

    // ---------------------------------------------------------------- rules the fights rest on

    [Fact]
    public void HpMaxNeverFallsBelowOneAndAChangeOfMaximumHealsOrClamps()
    {
        StartHost();
        CreateFloor();
        PlayerObject player = CreatePlayer(Character.player_alpha);
        Assert.Equal(8f, player.HpMax);

        // CreatureObject.cs:82: a maximum of -5 is stored as 1.
        CreatureObject enemy = EnemySpawn.CreateEnemy(EnemyType.Whatmelon, new Vector2(5, 0), false, false).GetComponent<CreatureObject>();
        enemy.HpMax = -5;
        Assert.Equal(1f, enemy.HpMax);

        // CreatureObject.cs:1432: raising the maximum heals as much; lowering it clamps HP and
        // shield.
        player.CurrentHp = 5;
        player.MaxHPChange(2);
        Assert.Equal(10f, player.HpMax);
        Assert.Equal(7f, player.CurrentHp);
        player.CurrentShield = 3;
        player.MaxHPChange(-4);
        Assert.Equal(6f, player.HpMax);
        Assert.Equal(6f, player.CurrentHp);
        Assert.Equal(3f, player.CurrentShield);
    }

    [Fact]
    public void SpeedIsAPercentOfTheInitialSpeedAndSlowsStopAtTheirFloors()
    {
        StartHost();
        CreateFloor();
        PlayerObject player = CreatePlayer(Character.player_alpha);
        CreatureObject enemy = EnemySpawn.CreateEnemy(EnemyType.Whatmelon, new Vector2(5, 0), false, false).GetComponent<CreatureObject>();

        // CreatureObject.cs:125: 4 * 75 / 100 = 3 units a second.
        Assert.Equal(-25f, player.ChangeMoveSpeed(-25));
        Assert.Equal(3f, player.MoveSpeed, 3);
        Hold(0, "Horizontal", 1f);
        Assert.Equal(3f, player.transform.position.x, 1);

        // CreatureObject.cs:1408: a player never drops under 30%; at 40%, -20 only takes 10.
        player.ChangeMoveSpeed(-35);
        Assert.Equal(-10f, player.ChangeMoveSpeed(-20));
        Assert.Equal(4f * 0.3f, player.MoveSpeed, 3);
        // Others stop at 0%; increases are not capped.
        Assert.Equal(-100f, enemy.ChangeMoveSpeed(-150));
        Assert.Equal(0f, enemy.MoveSpeed);
        Assert.Equal(250f, enemy.ChangeMoveSpeed(250));
        Assert.Equal(enemy.moveSpeedInitial * 2.5f, enemy.MoveSpeed, 3);
    }

    [Fact]
    public void PoisonTakenAgainAddsTheDamageLeftToTheNewTicks()
    {
        StartHost();
        CreateFloor();
        CreatureObject enemy = EnemySpawn.CreateEnemy(EnemyType.Whatmelon, new Vector2(5, 0), false, false).GetComponent<CreatureObject>();

        // Poison ticks every 3 s: 10 of 3 ticks, then taken again with one tick dealt, the 20 left
        // are spread over the new 3 ticks of 10, 16.67 a tick.
        enemy.AddBuff(new BuffDOTPoison(10, 3));
        EngineHost.Run(3.1f, Frame);
        Assert.Equal(50f, enemy.CurrentHp);
        enemy.AddBuff(new BuffDOTPoison(10, 3));
        EngineHost.Run(3f, Frame);
        Assert.Equal(50f - 20f / 3 - 10f, enemy.CurrentHp, 3);
    }

    [Fact]
    public void HitsShowDamageNumbersOnlyOnEnemiesAndFromHalfAPoint()
    {
        StartHost();
        CreateFloor();
        PlayerObject player = CreatePlayer(Character.player_alpha);
        CreatureObject enemy = EnemySpawn.CreateEnemy(EnemyType.Whatmelon, new Vector2(5, 0), false, false).GetComponent<CreatureObject>();

        // CreatureObject.cs:841: under 0.5 damage shows no number.
        Hurt(enemy, 0.4f);
        EngineHost.Step(Frame);
        Assert.Empty(HurtNumbers());
        Hurt(enemy, 12.4f);
        EngineHost.Step(Frame);
        Assert.Equal(new[] { "12" }, HurtNumbers());

        // A player's hit shows none, only the hurt flash.
        Hurt(player, 1, Faction.Monster);
        EngineHost.Step(Frame);
        Assert.Equal(new[] { "12" }, HurtNumbers());
        Assert.Equal(7f, player.CurrentHp);
    }

    [Fact]
    public void AReloadAnimationIsSpedUpToFitTheReloadTime()
    {
        StartHost();
        CreateFloor();
        PlayerObject player = CreatePlayer(Character.player_alpha);
        var gun = (RangedWeapon)player.CurrentWeapon;
        Click(0, "Attack");
        EngineHost.Run(0.2f, Frame);

        // HumanoidAttacker.cs:245: the animation plays at max(1, duration / reload time) + 0.1;
        // with no skeleton data the reload animation is 0 s long, so 1.1.
        Press(0, "Prepair");
        Spine.TrackEntry track = player.GetComponent<Spine.Unity.SkeletonAnimation>().state.GetCurrent(1);
        Assert.NotNull(track);
        Assert.Equal(gun.ReloadAnimation, track.Animation.Name);
        Assert.Equal(1.1f, track.TimeScale, 3);
        EngineHost.Run(gun.ReloadTime + 0.1f, Frame);
        Assert.Equal(1f, player.GetComponent<Spine.Unity.SkeletonAnimation>().state.GetCurrent(1)?.TimeScale ?? 1f);
    }

    [Fact]
    public void WithoutEarlyWavesTheNextWaveComesOnlyWhenTheLastFoeFalls()
    {
        StartHost();
        CreateFloor();
        // EnemySpawnGroup.cs:142: with 2 or 1 foes left the next wave may come early; a group
        // that allows no early wave waits for 0.
        EnemySpawnGroup group = CreateSpawnGroup(new[] { EnemyType.Whatmelon, EnemyType.Whatmelon }, new[] { EnemyType.Whatmelon });
        group.spawnNextCount = 0;
        var logic = GameManager.GetManager<LogicManager>();
        Assert.True(EngineHost.RunUntil(() => logic.monsterList.Count == 2, 1f, Frame));

        CreatureObject[] first = logic.monsterList.ToArray();
        Hurt(first[0], 100);
        EngineHost.Run(2.5f, Frame);
        Assert.Equal(new[] { first[1] }, logic.monsterList);

        Hurt(first[1], 100);
        Assert.True(EngineHost.RunUntil(() => logic.monsterList.Count == 1 && logic.monsterList[0].isAlive, 3f, Frame));
    }

    [Fact]
    public void TrapCageWavesRunEasyNormalHardThenLeadersBeforeTheCageUnlocks()
    {
        StartHost();
        CreateFloor();
        PlayerObject player = CreatePlayer(Character.player_alpha);
        var logic = GameManager.GetManager<LogicManager>();

        // TrapCage.cs:365: layerCount (1, 1, 1) and superCount 1 run easy, normal, hard (with the
        // first leader), then normal with every leader; the fifth call finishes.
        TrapCage trap = CreateTrapCage(new Vector3Int(1, 1, 1), 1);
        Assert.True(EngineHost.RunUntil(() => trap.CanInteractive(player), 1f, Frame));
        Interact(player, trap);
        var waves = new List<int>();
        for (int wave = 0; wave < 4; wave++)
        {
            Assert.True(EngineHost.RunUntil(() => logic.monsterList.Count > 0, 3f, Frame));
            EngineHost.Run(2f, Frame);
            Assert.False(trap.CanInteractive(player));
            waves.Add(logic.monsterList.Count);
            foreach (CreatureObject monster in logic.monsterList.ToArray())
                Hurt(monster, 1000);
            // The next wave's leaders may appear in the frame the last foe's death is counted.
            EngineHost.Run(0.5f, Frame);
        }
        EngineHost.Step(Frame);
        // easy: 1 foe, normal: 2, hard: 3 and a leader, super: 2 and both leaders.
        Assert.Equal(new[] { 1, 2, 4, 4 }, waves);
        Assert.True(trap.CanInteractive(player));
    }

    [Fact]
    public void InATwoPlayerLocalTeamBossesGetAThirdMoreHp()
    {
        StartHost();
        CreateFloor();
        var logic = GameManager.GetManager<LogicManager>();
        // LogicManager.cs:598: 1500 max HP gets MaxHPChange(500), which heals as much.
        logic.localTeamSize = 2;
        GameObject bossGO = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Enemy/Towser"), new Vector3(0, 5, 0), Quaternion.identity);
        NetworkServer.Spawn(bossGO);
        var boss = bossGO.GetComponent<BossObject>();
        boss.Init();
        Assert.Equal(2000f, boss.HpMax);
        Assert.Equal(2000f, boss.CurrentHp);
        CreatureObject enemy = EnemySpawn.CreateEnemy(EnemyType.Whatmelon, new Vector2(5, 0), false, false).GetComponent<CreatureObject>();
        Assert.Equal(60f, enemy.HpMax);
    }

    // ---------------------------------------------------------------- helpers

    /// <summary>
    /// Boots the managers and a single-player host as the Splash and Basement scenes do, with the
    /// input manager and event system the Splash scene keeps.
    /// </summary>
    static string StartHost()
    {
        string dir = TestGame.Reset();
        UnityEngine.Object.DontDestroyOnLoad(UnityEngine.Object.Instantiate(Resources.Load<GameObject>("InputManager")));
        UnityEngine.Object.DontDestroyOnLoad(UnityEngine.Object.Instantiate(Resources.Load<GameObject>("UI/EventSystem")));
        GameManager.GetManager<LogicManager>();
        NetworkManager.singleton.maxConnections = 1;
        NetworkManager.singleton.StartHost();
        Assert.True(EngineHost.RunUntil(() => ClientManager.Instance != null, 1f));
        return dir;
    }

    /// <summary>
    /// The character the player picked, at the origin, in a started run (or, with prepairOnly,
    /// in the Basement's preparation).
    /// </summary>
    static PlayerObject CreatePlayer(Character character, bool prepairOnly = false)
    {
        var logic = GameManager.GetManager<LogicManager>();
        var player = logic.CreatePlayer(0, character).GetComponent<PlayerObject>();
        if (prepairOnly)
            logic.PrepairGame();
        else
            logic.StartGame();
        EngineHost.Step(Frame);
        return player;
    }

    /// <summary>The room's floor: a Terrain-tagged tilemap filled 60 x 60 around the origin.</summary>
    static void CreateFloor()
    {
        var map = new GameObject("Map");
        map.tag = "Terrain";
        var floor = new GameObject("Floor");
        floor.transform.SetParent(map.transform);
        var tilemap = floor.AddComponent<Tilemap>();
        SetField(tilemap, "m_Origin", new Vector3Int(-30, -30, 0));
        SetField(tilemap, "m_Size", new Vector3Int(60, 60, 1));
    }

    /// <summary>A room exit at the top of the room, open.</summary>
    static RoomExit CreateExit()
    {
        var go = new GameObject("RoomExit");
        go.SetActive(false);
        go.AddComponent<NetworkIdentity>();
        go.AddComponent<SpriteRenderer>();
        go.AddComponent<BoxCollider2D>().isTrigger = true;
        go.transform.position = new Vector3(0, 20, 0);
        var exit = go.AddComponent<RoomExit>();
        go.SetActive(true);
        return exit;
    }

    /// <summary>A spawn group with a layer per wave and an empty additional layer last.</summary>
    static EnemySpawnGroup CreateSpawnGroup(params EnemyType[][] waves)
    {
        var go = new GameObject("EnemySpawnGroup");
        go.SetActive(false);
        int w = 0;
        foreach (EnemyType[] wave in waves.Concat(new[] { new EnemyType[0] }))
        {
            GameObject layer = CreateLayer("Layer" + w, wave, new Vector3(-3, 2 + 2 * w, 0));
            layer.transform.SetParent(go.transform, true);
            w++;
        }
        var group = go.AddComponent<EnemySpawnGroup>();
        go.SetActive(true);
        return group;
    }

    /// <summary>A spawn layer with a spawn point per enemy, 3 units apart from start.</summary>
    static GameObject CreateLayer(string name, EnemyType[] enemies, Vector3 start)
    {
        var layer = new GameObject(name);
        layer.AddComponent<EnemySpawnLayer>();
        for (int i = 0; i < enemies.Length; i++)
            CreateSpawnPoint(layer.transform, enemies[i], start + new Vector3(3 * i, 0, 0));
        return layer;
    }

    static EnemySpawn CreateSpawnPoint(Transform parent, EnemyType type, Vector3 position)
    {
        var point = new GameObject("EnemySpawn");
        point.transform.SetParent(parent, false);
        point.transform.position = position;
        var spawn = point.AddComponent<EnemySpawn>();
        spawn.type = type;
        spawn.addedTypes = new EnemyType[0];
        return spawn;
    }

    /// <summary>A room script with its variants as inactive children, as its scene holds it.</summary>
    static GameObject CreateRoom<T>(string name, int variants, Action<T, GameObject[]> wire) where T : Component
    {
        var go = new GameObject(name);
        go.SetActive(false);
        go.AddComponent<NetworkIdentity>();
        T room = go.AddComponent<T>();
        var children = new GameObject[variants];
        for (int i = 0; i < variants; i++)
            children[i] = Child(go, "Variant" + i, false);
        wire(room, children);
        go.SetActive(true);
        return go;
    }

    /// <summary>
    /// A trap cage as a scene holds it: its cage (an NPCPrison whose animator reports the rescue)
    /// and NPC prefabs, one Money prize with the given waves, and wave layers of Whatmelons
    /// (easy 1, normal 2, hard 3) and two leader points.
    /// </summary>
    TrapCage CreateTrapCage(Vector3Int layerCount, int superCount)
    {
        // The prefabs the scene refers to, kept out of the way.
        var cagePrefab = new GameObject("NPCPrison");
        cagePrefab.transform.position = new Vector3(100, 100, 0);
        cagePrefab.AddComponent<Animator>();
        var prison = cagePrefab.AddComponent<NPCPrison>();
        prison.npcPos = Child(cagePrefab, "NpcPos", true).transform;
        prison.upTransform = Child(cagePrefab, "Up", true).transform;
        var npcPrefab = new GameObject("NPCCage");
        npcPrefab.transform.position = new Vector3(100, 100, 0);
        npcPrefab.SetActive(false);
        npcPrefab.AddComponent<NetworkIdentity>();
        var npcSpine = npcPrefab.AddComponent<Spine.Unity.SkeletonAnimation>();
        npcSpine.AnimationName = "idle";
        npcSpine.loop = true;
        var npc = npcPrefab.AddComponent<NPCCage>();
        npc.helpList = new[] { "npc_help" };
        npc.thanksList = new[] { "npc_thanks" };
        npcPrefab.SetActive(true);

        var go = new GameObject("TrapCage");
        go.SetActive(false);
        go.layer = LayerMask.NameToLayer("Trigger");
        go.transform.position = new Vector3(0, 1, 0);
        go.AddComponent<NetworkIdentity>();
        go.AddComponent<CircleCollider2D>().isTrigger = true;
        var trap = go.AddComponent<TrapCage>();
        trap.cagePrefab = cagePrefab;
        trap.npcPos = Child(go, "NpcPos", true).transform;
        trap.cageTask = new List<TrapCage.CageTask>
        {
            new TrapCage.CageTask { npcPrefab = npcPrefab, task = TrapCage.Task.Money, rate = 1, layerCount = layerCount, superCount = superCount }
        };
        EnemySpawnLayer Layer(string name, int count, float y)
        {
            GameObject layer = CreateLayer(name, Enumerable.Repeat(EnemyType.Whatmelon, count).ToArray(), new Vector3(-3, y, 0));
            layer.transform.SetParent(go.transform, true);
            return layer.GetComponent<EnemySpawnLayer>();
        }
        trap.easyLayers = new[] { Layer("Easy", 1, 4) };
        trap.normalLayers = new[] { Layer("Normal", 2, 6) };
        trap.hardLayers = new[] { Layer("Hard", 3, 8) };
        trap.leaderSpawns = new[]
        {
            CreateSpawnPoint(go.transform, EnemyType.Whatmelon, new Vector3(-6, 10, 0)),
            CreateSpawnPoint(go.transform, EnemyType.Whatmelon, new Vector3(6, 10, 0)),
        };
        go.SetActive(true);
        return trap;
    }

    class Guide
    {
        public BeginnersGuide script;
        public Animator[] doors;
        public Transform start;
        public Transform[] triggers;
        public Transform exit2;
        public CreatureObject dummy;
    }

    /// <summary>
    /// The Guide scene's script with its rooms in a row to the right: each room's entry trigger
    /// 3 units after the last, a door before each, room 1's spawn group, room 3's dummy, room 4's
    /// weapon and room 5's wave.
    /// </summary>
    Guide CreateGuide()
    {
        var guide = new Guide();
        var go = new GameObject("BeginnersGuide");
        go.SetActive(false);
        go.AddComponent<NetworkIdentity>();
        var script = go.AddComponent<BeginnersGuide>();
        guide.script = script;

        GameObject Trigger(string name, float x)
        {
            GameObject t = Child(go, name, true);
            t.transform.position = new Vector3(x, 0, 0);
            t.AddComponent<BoxCollider2D>().isTrigger = true;
            t.AddComponent<BeginnersGuideRoomTrigger>();
            return t;
        }
        guide.start = Trigger("StartTrigger", 1).transform;
        script.startTrigger = guide.start.GetComponent<BeginnersGuideRoomTrigger>();
        guide.triggers = new Transform[6];
        script.triggers = new BeginnersGuideRoomTrigger[6];
        for (int i = 0; i < 6; i++)
        {
            guide.triggers[i] = Trigger("Trigger" + (i + 1), 4 + 3 * i).transform;
            script.triggers[i] = guide.triggers[i].GetComponent<BeginnersGuideRoomTrigger>();
        }
        guide.exit2 = Trigger("ExitTrigger2", 5.5f).transform;
        script.exitTrigger2 = guide.exit2.GetComponent<BeginnersGuideRoomTrigger>();

        guide.doors = new Animator[7];
        var doorFields = new[] { "door1", "door2", "door3", "door4", "door5", "door6", "door7" };
        for (int i = 0; i < 7; i++)
        {
            GameObject d = Child(go, "Door" + (i + 1), true);
            d.transform.position = new Vector3(2.5f + 3 * i, 5, 0);
            d.AddComponent<BoxCollider2D>();
            guide.doors[i] = d.AddComponent<Animator>();
            typeof(BeginnersGuide).GetField(doorFields[i]).SetValue(script, new[] { guide.doors[i] });
        }

        script.layer1 = Child(go, "Layer1", true);
        GameObject group = CreateLayer("Wave", new[] { EnemyType.Whatmelon }, new Vector3(6, 3, 0));
        group.transform.SetParent(script.layer1.transform, true);
        CreateLayer("Additional", new EnemyType[0], Vector3.zero).transform.SetParent(script.layer1.transform, true);
        script.layer1.AddComponent<EnemySpawnGroup>();

        script.layer3 = Child(go, "Layer3", true);
        GameObject dummy = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Enemy/Whatmelon"), script.layer3.transform);
        dummy.transform.position = new Vector3(11, 3, 0);
        guide.dummy = dummy.GetComponent<CreatureObject>();
        script.layer4 = Child(go, "Layer4", false);
        script.layer5 = CreateLayer("Layer5", new[] { EnemyType.Whatmelon }, new Vector3(16, 3, 0)).GetComponent<EnemySpawnLayer>();
        script.layer5.transform.SetParent(go.transform, true);
        script.chestPoint = Child(go, "ChestPoint", true).transform;
        script.revivePos = Child(go, "RevivePos", true).transform;
        script.revivePositions = guide.triggers.ToArray();

        GameObject npc = Child(go, "Npc", true);
        script.npc = npc.AddComponent<Spine.Unity.SkeletonAnimation>();
        script.npcPositions = Enumerable.Range(0, 7).Select(i => Child(go, "NpcPos" + i, true).transform).ToArray();
        GameObject bubble = Child(go, "PanelGuideBubble", false);
        var panel = bubble.AddComponent<PanelChatByBeginnersGuide>();
        panel.text = Child(bubble, "Text", true).AddComponent<Text>();
        panel.icons = new[] { Child(bubble, "Icon0", true).AddComponent<Image>(), Child(bubble, "Icon1", true).AddComponent<Image>() };
        panel.iconTexts = new[] { Child(bubble, "IconText0", true).AddComponent<Text>(), Child(bubble, "IconText1", true).AddComponent<Text>() };
        script.panelGuideBubble = panel;
        script.dialogues = Enumerable.Range(0, 17).Select(i => "guide_dialogue_" + i).ToArray();

        go.SetActive(true);
        EngineHost.Step(Frame);
        return guide;
    }

    class LanScene
    {
        public UILANGame game;
        public GameObject menu;
        public UILANHost host;
        public UILANJoin join;
        public UILANGameNetworkReceiver receiver;
    }

    /// <summary>
    /// The LANGame scene: the LAN window with its menu, host and join panels under an object with
    /// the network discovery, the lobby's network receiver, and the panels' item prefabs.
    /// </summary>
    LanScene CreateLanScene()
    {
        var lan = new LanScene();
        var root = new GameObject("LANGame");
        root.SetActive(false);
        root.AddComponent<RectTransform>();
        root.AddComponent<Mirror.Discovery.NetworkDiscovery>();

        SCButton Button(GameObject parent, string name)
        {
            GameObject b = Child(parent, name, true);
            b.AddComponent<RectTransform>();
            var button = b.AddComponent<SCButton>();
            button.highlightObject = Child(b, "Highlight", false);
            return button;
        }

        var receiverGO = new GameObject("NetworkReceiver");
        receiverGO.AddComponent<NetworkIdentity>();
        lan.receiver = receiverGO.AddComponent<UILANGameNetworkReceiver>();

        // Host panel.
        GameObject hostGO = Child(root, "Host", false);
        lan.host = hostGO.AddComponent<UILANHost>();
        lan.host.waitStartText = Child(hostGO, "WaitStart", true);
        lan.host.ipText = Child(hostGO, "Ip", true).AddComponent<Text>();
        lan.host.networkReceiver = lan.receiver;
        lan.host.uiStatusPoint = Child(hostGO, "Statuses", true).AddComponent<RectTransform>();
        Child(lan.host.uiStatusPoint.gameObject, "End", true);
        var statusPrefab = new GameObject("UILANHostPlayerStatus");
        statusPrefab.SetActive(false);
        var status = statusPrefab.AddComponent<UILANHostPlayerStatus>();
        status.ready = Child(statusPrefab, "Ready", false);
        status.notReady = Child(statusPrefab, "NotReady", true);
        status.indexImage = Child(statusPrefab, "Index", true).AddComponent<Image>();
        status.platformImage = Child(statusPrefab, "Platform", true).AddComponent<Image>();
        status.icons = new List<PlatformIcon>();
        status.indexSprites = new List<Sprite> { Resources.Load<Sprite>("Textures/UI/Player1"), Resources.Load<Sprite>("Textures/UI/Player2") };
        statusPrefab.SetActive(true);
        lan.host.uiStatusPrefab = statusPrefab;
        statusPrefab.SetActive(false);
        lan.host.startButton = Button(hostGO, "Start");
        lan.host.backButton = Child(hostGO, "Back", true).AddComponent<Button>();

        // Join panel.
        GameObject joinGO = Child(root, "Join", false);
        lan.join = joinGO.AddComponent<UILANJoin>();
        lan.join.searchPanel = Child(joinGO, "Search", true);
        lan.join.ipPanel = Child(joinGO, "IpPage", false);
        lan.join.roomButtonPoint = Child(joinGO, "Rooms", true);
        Child(lan.join.roomButtonPoint, "End", true);
        var roomPrefab = new GameObject("UILANJoinRoomInfo");
        roomPrefab.SetActive(false);
        roomPrefab.AddComponent<RectTransform>();
        var roomInfo = roomPrefab.AddComponent<UILANJoinRoomInfo>();
        roomInfo.infoText = Child(roomPrefab, "Info", true).AddComponent<Text>();
        roomInfo.highlightObject = Child(roomPrefab, "Highlight", false);
        lan.join.roomButtonPrefab = roomPrefab;
        lan.join.joinButton = Button(joinGO, "JoinButton");
        lan.join.ipButton = Button(joinGO, "IpButton");
        GameObject ipGO = Child(lan.join.ipPanel, "IpInput", false);
        ipGO.AddComponent<InputField>();
        lan.join.ipInput = ipGO.AddComponent<UILANJoinIPInput>();
        ipGO.SetActive(true);
        lan.join.backButton = Child(joinGO, "Back", true).AddComponent<Button>();

        // The menu.
        lan.game = root.AddComponent<UILANGame>();
        lan.menu = Child(root, "Menu", true);
        lan.game.menuPanel = lan.menu.AddComponent<RectTransform>();
        lan.game.buttons = new List<SCButton> { Button(lan.menu, "HostButton"), Button(lan.menu, "JoinButton") };
        lan.game.hostPanel = lan.host;
        lan.game.joinPanel = lan.join;
        lan.game.backButton = Child(root, "Back", true).AddComponent<Button>();
        root.SetActive(true);
        EngineHost.Step(Frame);
        return lan;
    }

    static GameObject Child(GameObject parent, string name, bool active)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        go.SetActive(active);
        return go;
    }

    static GameObject[] Children(GameObject go)
    {
        return Enumerable.Range(0, go.transform.childCount).Select(i => go.transform.GetChild(i).gameObject).ToArray();
    }

    internal static bool FindActive(string namePrefix)
    {
        return UnityEngine.Object.FindObjectsOfType<Transform>().Any(t => t.name.StartsWith(namePrefix) && t.gameObject.activeInHierarchy);
    }

    static string[] HurtNumbers()
    {
        return UnityEngine.Object.FindObjectsOfType<PanelHurtNumberItem>().Where(i => i.gameObject.activeInHierarchy).Select(i => i.text.text).ToArray();
    }

    /// <summary>Presses and releases an action, one frame each.</summary>
    internal static void Press(int player, string action)
    {
        EngineHost.SetButton(player, action, true);
        EngineHost.Step(Frame);
        EngineHost.SetButton(player, action, false);
        EngineHost.Step(Frame);
    }

    /// <summary>A click lasts a few frames: the frame it goes down does not yet fire.</summary>
    internal static void Click(int player, string action)
    {
        EngineHost.SetButton(player, action, true);
        EngineHost.Run(0.1f, Frame);
        EngineHost.SetButton(player, action, false);
        EngineHost.Step(Frame);
    }

    /// <summary>Tilts an axis fully for a while, then lets it go.</summary>
    internal static void Hold(int player, string axis, float seconds, float value = 1)
    {
        EngineHost.SetAxis(player, axis, value);
        EngineHost.Run(seconds, Frame);
        EngineHost.SetAxis(player, axis, 0);
        EngineHost.Step(Frame);
    }

    /// <summary>Pushes an axis for one frame.</summary>
    static void Push(int player, string axis, float value)
    {
        EngineHost.SetAxis(player, axis, value);
        EngineHost.Step(Frame);
        EngineHost.SetAxis(player, axis, 0);
        EngineHost.Step(Frame);
    }

    static void TapKey(KeyCode key)
    {
        EngineHost.SetKey(key, true);
        EngineHost.Step(Frame);
        EngineHost.SetKey(key, false);
        EngineHost.Step(Frame);
    }

    /// <summary>Walks the player (4 units a second) along x to the point.</summary>
    static void Walk(PlayerObject player, Vector3 to)
    {
        float dx = to.x - player.transform.position.x;
        EngineHost.SetAxis(0, "Horizontal", Math.Sign(dx));
        EngineHost.RunUntil(() => Math.Abs(to.x - player.transform.position.x) < 0.15f, Math.Abs(dx) / 4f + 0.5f, Frame);
        EngineHost.SetAxis(0, "Horizontal", 0);
        EngineHost.Run(0.1f, Frame);
    }

    /// <summary>Stands the player by the object and presses Interaction.</summary>
    static void Interact(PlayerObject player, Component target)
    {
        Walk(player, target.transform.position + Vector3.left * 0.5f);
        Press(0, "Interaction");
        EngineHost.Step(Frame);
    }

    /// <summary>A weapon of the table lies on the floor by the player, who picks it up.</summary>
    internal static void PickUpWeapon(PlayerObject player, int id)
    {
        GameObject weapon = UnityEngine.Object.Instantiate(GameManager.GetManager<DataManager>().GetPrefabByID(id));
        NetworkServer.Spawn(weapon);
        player.GetLoot(weapon);
        EngineHost.Step(Frame);
    }

    internal static void Hurt(CreatureObject creature, float damage, Faction from = Faction.Player)
    {
        creature.OnDamage(new DamageInfo { ownerID = -1, faction = from, damage = damage });
    }

    static void SetField(object target, string name, object value)
    {
        target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
    }
}
