using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Mirror;
using NorbeVex;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Tilemaps;
using Xunit;

public class RunJobTests
{
    [Fact]
    public void ExitsLeadFromTheBasementThroughTheForestAndItsBridgeToTheDesert()
    {
        using (var rooms = new RoomScenes())
        {
            PlayerObject player = StartInBasement();
            var logic = GameManager.GetManager<LogicManager>();
            var level = GameManager.GetManager<LevelManager>();

            // Down through the start trigger and out of the bottom exit: the run starts in the
            // Forest's first room, entered by its left exit. Exits with no room behind them are
            // walled up; the way on is open.
            EnterForest(player);
            RoomNode start = level.CurrentRoom;
            Assert.Equal(LevelCategory.Forest, level.LevelType);
            Assert.Equal(Vector3Int.zero, start.pos);
            Assert.Equal(start.sceneName, SceneManager.GetActiveScene().name);
            Assert.InRange(player.transform.position.x, -RoomScenes.ExitX + 2f, -RoomScenes.ExitX + 4f);
            foreach (RoomExit exit in rooms.exits.Values)
                Assert.Equal(start.connectDirs.Contains(RoomExit.GetContraryInDirection(exit.exitLocation)), exit.enabled);
            // The way back to the Basement (left, the start room's lockdown side) stays shut.
            Assert.False(rooms.exits[RoomExit.Location.Left].GetComponent<BoxCollider2D>().isTrigger);

            // The shortest way to the boss, room by room; each exit leads to the room the map
            // has on that side.
            List<RoomNode> path = level.Map.GetShortestPath(start, level.Map.BossNode, null);
            for (int i = 1; i < path.Count; i++)
            {
                Assert.Same(path[i], GoToNeighbour(player, rooms, path[i]));
                Assert.Same(path[i], level.CurrentRoom);
                Assert.True(path[i - 1].HadLoad);
                Assert.True(path[i].HadExplored);
                if (i == 1)
                {
                    // A room gone back to comes back as it was left (its stored state).
                    GoToNeighbour(player, rooms, start);
                    Assert.True(SceneStorageManager.SharedInstance.NeedDeserialize);
                    Assert.Equal(start.sceneName, SceneManager.GetActiveScene().name);
                    GoToNeighbour(player, rooms, path[1]);
                }
            }

            // The boss wakes and locks its room. The Map button opens the tab window with the map
            // tab locked, and one tab back from the pack stays on the pack.
            GameObject bossGO = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Enemy/Towser"), new Vector3(0, 3, 0), Quaternion.identity);
            NetworkServer.Spawn(bossGO);
            var boss = bossGO.GetComponent<BossObject>();
            boss.Active();
            EngineHost.Step(Frame);
            Press("Map");
            var tab = Assert.IsType<UITab>(GameManager.GetManager<UIManager>().TopUI);
            Assert.True(tab.items[0].lockGO.activeSelf);
            EngineHost.SetAxis(0, "UINext", -1);
            EngineHost.Step(Frame);
            EngineHost.SetAxis(0, "UINext", 0);
            EngineHost.Step(Frame);
            Assert.Null(UnityEngine.Object.FindObjectOfType<UIMapBig>());
            Press("Map");
            Assert.Null(GameManager.GetManager<UIManager>().TopUI);

            // Beaten, the boss opens the room again. The map (Map button, then one tab back from
            // the pack) shows the explored rooms, the current one framed and the rooms passed
            // through marked.
            bool unlocked = false;
            EventDispatcher.Instance.AddListener<UnlockRoomEvent>(e => unlocked = true);
            boss.OnDamage(new DamageInfo { faction = Faction.Player, damage = 99999 });
            Assert.True(EngineHost.RunUntil(() => unlocked, 5f, Frame), "the boss room stayed locked");
            Press("Map");
            Assert.IsType<UITab>(GameManager.GetManager<UIManager>().TopUI);
            EngineHost.SetAxis(0, "UINext", -1);
            EngineHost.Step(Frame);
            EngineHost.SetAxis(0, "UINext", 0);
            EngineHost.Step(Frame);
            var map = UnityEngine.Object.FindObjectOfType<UIMapBig>();
            Assert.NotNull(map);
            var roomItems = map.mapContent.GetComponentsInChildren<UIMapRoomItem>(true);
            Assert.Equal(level.Map.nodes.Values.Count(n => !n.IsVirtual), roomItems.Length);
            foreach (UIMapRoomItem item in roomItems)
            {
                Assert.Equal(item.node.HadExplored, item.gameObject.activeSelf);
                Assert.Equal(item.node.pos == level.CurrentRoom.pos, item.ingFrame.activeSelf);
                Assert.Equal(item.node.HadLoad && item.node.pos != level.CurrentRoom.pos, item.passedFrame.activeSelf);
            }
            Press("Map");
            Assert.Null(GameManager.GetManager<UIManager>().TopUI);
            // It opens again on the next press.
            Press("Map");
            Assert.IsType<UITab>(GameManager.GetManager<UIManager>().TopUI);
            Press("Map");

            // A cutscene task that ends without waiting is over at once, and one that waits a frame
            // after it is over a frame later.
            CutsceneManager.Instance.AddTask(new object[0].GetEnumerator());
            Assert.False(CutsceneManager.Instance.IsCutSceneRunning);
            CutsceneManager.Instance.AddTask(new object[] { null }.GetEnumerator());
            Assert.True(CutsceneManager.Instance.IsCutSceneRunning);
            EngineHost.Step(Frame);
            Assert.False(CutsceneManager.Instance.IsCutSceneRunning);

            // Out of the boss room's top exit: the Forest's bridge, a rest room, set up once; out of
            // its right exit: the Desert's first room.
            int roomInits = 0;
            level.OnInitRoom += type => roomInits++;
            Assert.True(WalkTo(player, rooms.exits[RoomExit.Location.Top].transform.position, () => SceneManager.GetActiveScene().name == "Forest_Rest1", 5f));
            WaitForEntry();
            Assert.Equal(1, roomInits);
            Assert.Equal(RoomCategory.Rest, level.CurrentRoom.type);
            Assert.Equal(LevelCategory.Forest, level.LevelType);
            Assert.True(WalkTo(player, rooms.exits[RoomExit.Location.Right].transform.position, () => SceneManager.GetActiveScene().name.StartsWith("Desert"), 5f));
            WaitForEntry();
            Assert.Equal(LevelCategory.Desert, level.LevelType);
            Assert.Equal(Vector3Int.zero, level.CurrentRoom.pos);
            Assert.Equal(level.CurrentRoom.sceneName, SceneManager.GetActiveScene().name);
            Assert.True(logic.IsGameStart());
        }
    }

    [Fact]
    public void ATeamWipeShowsTheGameOverScreenAndRestartBeginsAgainInTheBasement()
    {
        using (var rooms = new RoomScenes())
        {
            PlayerObject player = StartInBasement();
            var logic = GameManager.GetManager<LogicManager>();
            EnterForest(player);

            // A monster's shot takes the lone player's last life: the run is over.
            Shoot(player, 100f);
            Assert.True(EngineHost.RunUntil(() => GameManager.GetManager<UIManager>().TopUI is UIGameOver, 2f, Frame));
            var gameOver = (UIGameOver)GameManager.GetManager<UIManager>().TopUI;
            Assert.False(player.isAlive);
            Assert.True(logic.IsGameOver());
            Assert.False(logic.IsGameStart());
            Assert.Equal("000", gameOver.enemyKillText.text);
            Assert.Equal("000", gameOver.coinText.text);

            // Restart: the Basement again, a new living player of the same character, a new run
            // prepared.
            PickMenuButton(0);
            Assert.False(gameOver.gameObject.activeSelf);
            Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == "Basement" && logic.IsGamePrepair(), 3f, Frame));
            SCPlayer again = Assert.Single(logic.GetPlayers());
            Assert.Equal(Character.player_alpha, again.character);
            Assert.NotSame(player, again.creature);
            Assert.True(again.creature.isAlive);
            Assert.False(logic.IsGameOver());
            Assert.Null(GameManager.GetManager<UIManager>().TopUI);
        }
    }

    [Fact]
    public void BreakingTheFinalGrassFinishesTheRunAndTheFirstClearShowsItsTipBeforeTheBasement()
    {
        using (var rooms = new RoomScenes())
        {
            PlayerObject player = StartInBasement();
            var logic = GameManager.GetManager<LogicManager>();
            var level = GameManager.GetManager<LevelManager>();
            var data = GameManager.GetManager<DataManager>();

            // The run is taken straight to the Final level, as the game's test key does
            // (LevelManager.JumpFinalLevel): the levels before it are not needed here. Its boss
            // room's top exit leads to the ending room, the level queue being empty.
            level.JumpFinalLevel();
            WaitForEntry();
            Assert.Equal(LevelCategory.Final, level.LevelType);
            List<RoomNode> path = level.Map.GetShortestPath(level.CurrentRoom, level.Map.BossNode, null);
            for (int i = 1; i < path.Count; i++)
                GoToNeighbour(player, rooms, path[i]);
            Assert.True(WalkTo(player, rooms.exits[RoomExit.Location.Top].transform.position, () => SceneManager.GetActiveScene().name == "EndingRoom", 5f));
            WaitForEntry();
            var grass = UnityEngine.Object.FindObjectOfType<FinalGrass>();
            GameManager.GetManager<StatisticManager>().onceGold = 120;

            // The pistol fires every 0.3 s, but only hits more than minHurtDuration (0.5 s) apart
            // count down the grass's maxCount of 3: the third counted hit, a second or more after
            // the first, makes it burst, which finishes the run and shows the result board.
            Assert.True(WalkTo(player, grass.transform.position + Vector3.down * 3f, () => Mathf.Abs(player.transform.position.x - grass.transform.position.x) < 0.2f, 3f));
            float firstShot = Time.time;
            Assert.True(FireAt(player, grass.transform.position, () => GameManager.GetManager<UIManager>().TopUI is UIGameClear, 3f));
            Assert.True(Time.time - firstShot >= 1f);
            Assert.IsType<UIGameClear>(GameManager.GetManager<UIManager>().TopUI);
            Assert.False(logic.IsGameStart());
            Assert.True(data.PassGame);
            Assert.Equal(1, data.GetPassGameCount(0));
            Assert.False(data.IsRoundExist);

            // After 5.5 s the board counts the run's 120 coins into cores at 50 a core: 2, the 20
            // left over make none.
            var clear = (UIGameClear)GameManager.GetManager<UIManager>().TopUI;
            Assert.Equal("120", clear.coinText.text);
            EngineHost.Run(10f, Frame);
            Assert.Equal("002", clear.coreText.text);

            // The result board takes submit after 2 s. A first clear at degree 0 goes by the tip
            // that hard modes are open, and that tip's submit (after 1 s) back to the Basement,
            // where the intro plays again without characters.
            EngineHost.Run(2f, Frame);
            Press("UISubmit");
            Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == "TipScene", 2f, Frame));
            Assert.Empty(logic.GetPlayers());
            TipScene tipScene = UnityEngine.Object.FindObjectOfType<TipScene>();
            Assert.True(tipScene.tipConfigs[0].go.activeSelf);
            Assert.False(tipScene.tipConfigs[1].go.activeSelf);
            EngineHost.Run(1f, Frame);
            Press("UISubmit");
            Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == "Basement", 3f, Frame));
            Assert.True(EngineHost.RunUntil(() => ClientManager.Instance != null && !BasementScene.WillShowIntro, 3f, Frame));
            Assert.Empty(logic.GetPlayers());
        }
    }

    [Fact]
    public void ClearingBossRushSetsTheRecordUnlocksAWeaponAndGoesBackToTheBasement()
    {
        using (var rooms = new RoomScenes())
        {
            PlayerObject player = StartInBasement();
            var logic = GameManager.GetManager<LogicManager>();
            var level = GameManager.GetManager<LevelManager>();
            var data = GameManager.GetManager<DataManager>();

            // The Boss Rush map, as the entrance's launch loads it: its first room holds
            // the Boss Rush start trigger; its top exit leads to the Boss Rush room, where the
            // run starts with the timer on screen and one wave of one monster comes.
            level.LoadBossRush(null);
            Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == "ToBossRushRoom", 2f, Frame));
            WaitForEntry();
            Assert.True(WalkTo(player, rooms.exits[RoomExit.Location.Top].transform.position, () => SceneManager.GetActiveScene().name == "BossRushRoom", 5f));
            Assert.True(EngineHost.RunUntil(() => logic.IsGameStart(), 2f, Frame));
            Assert.True(logic.IsBossRush());
            var timer = UnityEngine.Object.FindObjectOfType<UITimer>();
            Assert.NotNull(timer);
            Assert.True(EngineHost.RunUntil(() => logic.monsterList.Count == 1, 8f, Frame));
            EngineHost.Run(0.5f, Frame);
            CreatureObject monster = logic.monsterList[0];

            // Shot down, the last wave is over: after 3.5 s the Boss Rush ending shows the clear.
            Assert.True(FireAt(player, monster.transform.position, () => !monster.isAlive, 4f));
            Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == "BossRushEnding", 5f, Frame));
            EngineHost.Step(Frame);
            var clear = Assert.IsType<UIBossRushClear>(GameManager.GetManager<UIManager>().TopUI);
            Assert.Null(UnityEngine.Object.FindObjectOfType<UITimer>());

            // The first clear is a new solo record, at degree 0; the one weapon Boss Rush unlocks
            // at degree 0 (lock level 1) becomes available; the run is finished and cleared.
            data.GetBossRushRecord(1, out float time, out Character[] characters, out int star);
            Assert.True(time > 0);
            Assert.Equal(new[] { Character.player_alpha }, characters);
            Assert.Equal(0, star);
            Assert.True(clear.newRecordSign.activeSelf);
            Assert.Equal(GlobalFunction.TimeToStringSpecial(time), clear.timeText.text);
            Assert.True(clear.starList.TrueForAll(x => !x.activeSelf));
            Assert.True(data.IsItemAvailable("weapon_melonHammer"));
            Assert.True(clear.weaponObj.activeSelf);
            Assert.True(EngineHost.RunUntil(() => logic.GetPlayers().Count == 0, 1f, Frame));
            Assert.True(data.PassGame);
            Assert.Equal(0, data.GetPassGameCount(0));

            // Submit is taken after 2 s and leads back to the Basement.
            EngineHost.Run(2f, Frame);
            Press("UISubmit");
            Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == "Basement", 3f, Frame));
        }
    }

    [Fact]
    public void SaveAndQuitFromThePauseMenuThenContinueFromTheHomeMenu()
    {
        using (var rooms = new RoomScenes())
        {
            PlayerObject player = StartInBasement();
            var level = GameManager.GetManager<LevelManager>();
            EnterForest(player);
            RoomNode first = level.CurrentRoom;
            RoomNode second = GoToNeighbour(player, rooms);
            int roomCount = level.Map.nodes.Count;

            // Menu, then the fourth button: save and quit. The run ends without a game over and the
            // players are back in the Basement without characters.
            Press("Menu");
            Assert.IsType<UIPause>(GameManager.GetManager<UIManager>().TopUI);
            PickMenuButton(3);
            Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == "Basement", 3f, Frame));
            EngineHost.Run(0.2f, Frame);
            Assert.Empty(GameManager.GetManager<LogicManager>().GetPlayers());
            Assert.False(GameManager.GetManager<LogicManager>().IsGameStart());

            // The next launch offers Continue, which brings the run back in the room it was left
            // in, on the same map.
            TestGame.Reset(rooms.dataDir);
            RoomScenes.Launch();
            Assert.True(GameManager.GetManager<DataManager>().IsRoundExist);
            NetworkManager.singleton.StartHost();
            Assert.True(EngineHost.RunUntil(() => ClientManager.Instance != null, 1f));
            GameManager.GetManager<UIManager>().OpenUIWindow(GlobalConstant.KeyUIHomeMenu);
            PickMenuButton(0);
            level = GameManager.GetManager<LevelManager>();
            var logic = GameManager.GetManager<LogicManager>();
            Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == second.sceneName, 3f, Frame));
            EngineHost.Run(1f, Frame);
            Assert.True(logic.IsGameStart());
            Assert.Equal(LevelCategory.Forest, level.LevelType);
            Assert.Equal(second.pos, level.CurrentRoom.pos);
            Assert.Equal(roomCount, level.Map.nodes.Count);
            Assert.True(level.Map.GetNode(first.pos).HadLoad);
            SCPlayer resumed = Assert.Single(logic.GetPlayers());
            Assert.Equal(Character.player_alpha, resumed.character);
            Assert.True(resumed.creature.gameObject.activeSelf);
        }
    }

    [Fact]
    public void CoinsAndCoresOfARunBecomeFruitCoresAtItsEndAndSpendingThemShowsAtOnce()
    {
        using (var rooms = new RoomScenes())
        {
            PlayerObject player = StartInBasement();
            var logic = GameManager.GetManager<LogicManager>();
            var data = GameManager.GetManager<DataManager>();
            data.Core = 5;
            EnterForest(player);

            // A chest's drop beside the player (TreasureChest.DropLoot raises these): 520 coins,
            // of which a solo run gets 70% (364), and 2 fruit cores. Coins fly to the player; the
            // player walks to the cores.
            var statistic = GameManager.GetManager<StatisticManager>();
            EventDispatcher.Instance.Raise(new CoinDropEvent(520, player.transform.position + Vector3.right));
            EventDispatcher.Instance.Raise(new CoreDropEvent(2, player.transform.position + Vector3.right));
            Assert.True(EngineHost.RunUntil(() => player.Coin == 364, 3f, Frame), "coins: " + player.Coin);
            foreach (BossCore core in UnityEngine.Object.FindObjectsOfType<BossCore>())
                WalkTo(player, core.transform.position, () => !core.gameObject.activeSelf, 3f);
            Assert.Equal(2, statistic.onceCore);
            Assert.Equal(364, statistic.onceGold);

            // The run ends: its coins convert at 50 a core (364 / 50 = 7, the 14 left over make
            // none) and its 2 cores are added, 5 + 9 = 14. The game-over board counts the cores up
            // from the 2 picked up, one for each whole 50 coins, after 5.5 s.
            Shoot(player, 100f);
            Assert.True(EngineHost.RunUntil(() => GameManager.GetManager<UIManager>().TopUI is UIGameOver, 2f, Frame));
            Assert.Equal(14, data.Core);
            var gameOver = (UIGameOver)GameManager.GetManager<UIManager>().TopUI;
            Assert.Equal("364", gameOver.coinText.text);
            Assert.Equal("002", gameOver.coreText.text);
            EngineHost.Run(15f, Frame);
            Assert.Equal("009", gameOver.coreText.text);

            // Restarted in the Basement, the counter shows the balance while a spender (a talent,
            // the Boss Rush entrance: ClientManager.CostCore) charges 3: 11 at once.
            PickMenuButton(0);
            Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == "Basement" && logic.IsGamePrepair(), 3f, Frame));
            var ui = GameManager.GetManager<UIManager>();
            ui.FruitCoreShow("Spender");
            EngineHost.Step(Frame);
            var counter = UnityEngine.Object.FindObjectOfType<UICoreCounter>();
            Assert.Equal("14", counter.coreCount.text);
            ClientManager.Instance.CostCore(logic.GetPlayers()[0].creature, 3);
            EngineHost.Step(Frame);
            Assert.Equal("11", counter.coreCount.text);
            ui.FruitCoreHide("Spender");
            Assert.False(counter.gameObject.activeSelf);
        }
    }

    // ---------------------------------------------------------------------------------------------
    // Rules the jobs rest on.

    [Fact]
    public void EachLevelMapHasItsRoomCountsABossStraightAboveItsPathAndOneSceneARoom()
    {
        TestGame.Reset();
        var data = GameManager.GetManager<DataManager>();
        // (main path rooms after the start, branch rooms): RandomMapGenerator.cs:22-39; each
        // count is drawn between equal bounds (RandomMapGenerator.cs:60), so it is fixed.
        var counts = new Dictionary<LevelCategory, (int main, int branch)>
        {
            { LevelCategory.Forest, (5, 3) },
            { LevelCategory.Desert, (6, 4) },
            { LevelCategory.SnowWorld, (6, 5) },
            { LevelCategory.Mushroom, (6, 5) },
            { LevelCategory.Final, (3, 0) },
        };
        foreach (var pair in counts)
        {
            for (int n = 0; n < 10; n++)
            {
                LevelMap map = RandomMapGenerator.Generate(pair.Key);
                var rooms = map.nodes.Values.Where(x => !x.IsVirtual).ToList();
                Assert.Equal(1 + pair.Value.main + pair.Value.branch, rooms.Count);
                Assert.Equal(1 + pair.Value.main, rooms.Count(x => x.MainIndex > 0));

                RoomNode start = map.nodes[Vector3Int.zero];
                Assert.Equal(1, start.MainIndex);
                Assert.Equal(new[] { Vector3Int.left }, start.lockDownDirs);

                // The boss ends the main path, straight above the room before it, with the
                // level's way out (a virtual room) straight above it.
                RoomNode boss = Assert.Single(rooms, x => x.type == RoomCategory.Boss);
                Assert.Equal(pair.Value.main + 1, boss.MainIndex);
                Assert.Equal(pair.Value.main, map.nodes[boss.pos + Vector3Int.down].MainIndex);
                RoomNode exit = Assert.Single(map.nodes.Values, x => x.IsVirtual);
                Assert.Equal(boss.pos + Vector3Int.up, exit.pos);
                Assert.NotNull(map.GetCorridor(boss, exit));

                // A path of more than 4 rooms has its elite room second after the start. Its other
                // fight rooms are common rooms of 1 or 2 enemy groups: 1 in the first, 2 each in
                // the Final level.
                var elites = rooms.Where(x => x.type == RoomCategory.Elite).ToList();
                if (pair.Value.main > 4)
                    Assert.Equal(3, Assert.Single(elites).MainIndex);
                else
                    Assert.Empty(elites);
                foreach (RoomNode room in rooms.Where(x => x.MainIndex > 1 && x.type != RoomCategory.Boss && x.type != RoomCategory.Elite))
                {
                    Assert.Equal(RoomCategory.Common, room.type);
                    if (pair.Key == LevelCategory.Final)
                        Assert.Equal(2, room.EnemySpawnNumber);
                    else if (room.MainIndex == 2)
                        Assert.Equal(1, room.EnemySpawnNumber);
                    else
                        Assert.InRange(room.EnemySpawnNumber, 1, 2);
                }

                // Every room has a scene of its level and type from the RoomScene table, no two
                // the same.
                foreach (RoomNode room in rooms)
                    Assert.Contains(data.config.RoomScene, row => row.Key == room.sceneName && row.Level == pair.Key && row.Room == room.type);
                Assert.Equal(rooms.Count, rooms.Select(x => x.sceneName).Distinct().Count());
            }
        }
    }

    [Fact]
    public void MapDirectionsGoUpLeftDownRightAndAnExitLeadsTheWayItFaces()
    {
        TestGame.Reset();
        // LevelMap.cs:14: up, left, down, right; a taken cell is left out.
        var map = new LevelMap(LevelCategory.Forest);
        map.AddRoomNode(new RoomNode(Vector3Int.zero));
        Assert.Equal(new[] { Vector3Int.up, Vector3Int.left, Vector3Int.down, Vector3Int.right }, map.GetSurroundSpace(Vector3Int.zero));
        map.AddRoomNode(new RoomNode(Vector3Int.up));
        Assert.Equal(new[] { Vector3Int.left, Vector3Int.down, Vector3Int.right }, map.GetSurroundSpace(Vector3Int.zero));

        // RoomExit.cs:277: an exit points into its room (Top gives (0,-1)); the room it leads to
        // lies the other way. A diagonal gives no side.
        Assert.Equal(new Vector3Int(0, -1, 0), RoomExit.GetInDirection(RoomExit.Location.Top));
        Assert.Equal(Vector3Int.up, RoomExit.GetContraryInDirection(RoomExit.Location.Top));
        Assert.Equal(Vector3Int.left, RoomExit.GetContraryInDirection(RoomExit.Location.Left));
        Assert.Equal(RoomExit.Location.Bottom, RoomExit.GetLocationByDirection(new Vector3Int(0, -3, 0)));
        Assert.Equal(RoomExit.Location.None, RoomExit.GetLocationByDirection(new Vector3Int(1, 1, 0)));
    }

    [Fact]
    public void ABossRushRecordGoesToMoreStarsThenALowerTimeAndTeamsOfTwoKeepTheirOwn()
    {
        string dir = TestGame.Reset();
        var data = GameManager.GetManager<DataManager>();
        var solo = new[] { Character.player_alpha };
        var duo = new[] { Character.player_alpha, Character.player_ponpon };

        // DataManager.cs:290-292: none yet; with 2 stars in 90 s stored, 2 stars in 85 s replaces
        // it and 1 star in 60 s does not; a tie in time does not; more stars do, however slow.
        Assert.True(data.SetBossRushRecord(90f, solo, 2));
        Assert.True(data.SetBossRushRecord(85f, solo, 2));
        Assert.False(data.SetBossRushRecord(60f, solo, 1));
        Assert.False(data.SetBossRushRecord(85f, solo, 2));
        Assert.True(data.SetBossRushRecord(125.5f, solo, 3));
        // DataManager.cs:304: any other team size is the couple record.
        Assert.True(data.SetBossRushRecord(200f, duo, 0));

        // Both are on disk for the next launch.
        TestGame.Reset(dir);
        data = GameManager.GetManager<DataManager>();
        data.GetBossRushRecord(1, out float time, out Character[] characters, out int star);
        Assert.Equal(125.5f, time);
        Assert.Equal(solo, characters);
        Assert.Equal(3, star);
        data.GetBossRushRecord(2, out time, out characters, out star);
        Assert.Equal(200f, time);
        Assert.Equal(duo, characters);
        Assert.Equal(0, star);
        // The time is shown as minutes, seconds and hundredths: 125.5 s is 02:05:50, the
        // hundredths smaller (GlobalFunction.cs:280).
        Assert.Equal("02:05<size=-140>:50</size>", GlobalFunction.TimeToStringSpecial(125.5f));
    }

    [Fact]
    public void FruitCoresGainedWaitForTheNextSaveWhileSpendingSavesAtOnceAndNeverGoesBelowZero()
    {
        // DataManager.cs:59-65.
        string dir = TestGame.Reset();
        GameManager.GetManager<DataManager>().Core = 30;
        TestGame.Reset(dir);
        var data = GameManager.GetManager<DataManager>();
        Assert.Equal(0, data.Core);

        data.Core = 30;
        data.Core = 20;
        TestGame.Reset(dir);
        data = GameManager.GetManager<DataManager>();
        Assert.Equal(20, data.Core);

        // -5 is spending too, and stores 0.
        data.Core = -5;
        Assert.Equal(0, data.Core);
        TestGame.Reset(dir);
        Assert.Equal(0, GameManager.GetManager<DataManager>().Core);
    }

    [Fact]
    public void ARunsCoinsTurnIntoCoresAtFiftyACoreWithoutTheCoinsAPlayerDroppedAndPickedUpAgain()
    {
        using (var rooms = new RoomScenes())
        {
            PlayerObject player = StartInBasement();
            var logic = GameManager.GetManager<LogicManager>();
            var data = GameManager.GetManager<DataManager>();
            logic.StartGame();
            // LogicManager.CoinToCore: the comment's example at the constant's rate of 50 (not the
            // 100 it names): 250 coins and 3 cores give 5 + 3 = 8; 49 more coins make no core;
            // coins a player dropped and picked up again do not count.
            player.LootCoin(250, false);
            player.LootCoin(49, false);
            player.LootCoin(40, true);
            player.LootCore(3);
            data.Core = 10;
            logic.CoinToCore();
            Assert.Equal(18, data.Core);
        }
    }

    [Fact]
    public void TheRoundIsCapturedOnlyForAStartedSoloRun()
    {
        TestGame.Reset();
        RoomScenes.Launch();
        var data = GameManager.GetManager<DataManager>();
        var logic = GameManager.GetManager<LogicManager>();
        NetworkManager.singleton.StartHost();
        Assert.True(EngineHost.RunUntil(() => ClientManager.Instance != null, 1f));

        // A prepared run not yet started, and a local team of two, leave no round.
        logic.PrepairGame();
        data.SaveRound();
        Assert.False(data.IsRoundExist);
        logic.localTeamSize = 2;
        logic.StartGame();
        data.SaveRound();
        Assert.False(data.IsRoundExist);

        logic.localTeamSize = 1;
        data.SaveRound();
        Assert.True(data.IsRoundExist);
    }

    [Fact]
    public void ADamagedRoundCannotBeContinuedAndIsDeletedAtTheNextSceneLoad()
    {
        string dir = TestGame.Reset();
        // A round file whose level lost its map: the current room is nowhere.
        var round = new SimpleJSON.JSONObject();
        round["IsBossRush"] = false;
        round["LevelManager"] = new SimpleJSON.JSONObject();
        MultiPlatformFileIO.Save("ROUND_DATA", round, false);

        TestGame.Reset(dir);
        RoomScenes.Launch();
        var data = GameManager.GetManager<DataManager>();
        var logic = GameManager.GetManager<LogicManager>();
        NetworkManager.singleton.StartHost();
        Assert.True(EngineHost.RunUntil(() => ClientManager.Instance != null, 1f));
        Assert.True(data.IsRoundExist);
        var ui = GameManager.GetManager<UIManager>();
        ui.OpenUIWindow(GlobalConstant.KeyUIHomeMenu);
        var menu = Assert.IsType<UIHomeMenu>(ui.TopUI);
        Assert.True(menu.allButtons[0].gameObject.activeSelf);

        // Continue fails: the menu stays, without its Continue button, and no run starts
        // (DataManager.cs:712-719).
        PickMenuButton(0);
        Assert.Same(menu, ui.TopUI);
        Assert.False(menu.allButtons[0].gameObject.activeSelf);
        Assert.False(data.IsRoundExist);
        Assert.False(logic.IsGameStart());
        Assert.Empty(logic.GetPlayers());

        // The emptied round is written at the next scene load; the next launch has none.
        SceneStorageManager.SharedInstance.LoadNewScene("Basement");
        Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == "Basement", 2f, Frame));
        TestGame.Reset(dir);
        Assert.False(GameManager.GetManager<DataManager>().IsRoundExist);
    }

    [Fact]
    public void TheGameOverScreensSecondButtonGoesBackToTheBasementWithoutCharacters()
    {
        using (var rooms = new RoomScenes())
        {
            PlayerObject player = StartInBasement();
            var logic = GameManager.GetManager<LogicManager>();
            EnterForest(player);
            Shoot(player, 100f);
            Assert.True(EngineHost.RunUntil(() => GameManager.GetManager<UIManager>().TopUI is UIGameOver, 2f, Frame));

            // Back: the Basement with the intro, a new host, no characters, no run.
            PickMenuButton(1);
            Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == "Basement", 3f, Frame));
            Assert.True(EngineHost.RunUntil(() => ClientManager.Instance != null && !BasementScene.WillShowIntro, 3f, Frame));
            Assert.Empty(logic.GetPlayers());
            Assert.False(logic.IsGamePrepair());
            Assert.True(logic.IsGameOver());
            Assert.Null(GameManager.GetManager<UIManager>().TopUI);
        }
    }

    // ---------------------------------------------------------------------------------------------
    // The run, as the Basement leaves it after character selection.

    /// <summary>
    /// A fresh game in the Basement as a solo host, with player_alpha made and the run prepared
    /// (BasementScene.OnPlayerSelectionFinish), standing in the middle of the room.
    /// </summary>
    static PlayerObject StartInBasement()
    {
        var logic = GameManager.GetManager<LogicManager>();
        NetworkManager.singleton.StartHost();
        Assert.True(EngineHost.RunUntil(() => ClientManager.Instance != null, 1f));
        SceneManager.LoadScene("Basement");
        // The room is set up once the clients are ready, a frame after the load, before anyone
        // has chosen a character.
        EngineHost.Run(0.1f, Frame);
        PlayerObject player = logic.CreatePlayer(0, Character.player_alpha).GetComponent<PlayerObject>();
        logic.PrepairGame();
        EngineHost.Run(0.5f, Frame);
        return player;
    }

    const float Frame = 1f / 30f;

    /// <summary>
    /// Walks player 0 down from the Basement through the start trigger and out of the bottom exit,
    /// and waits until the run has started in the Forest's first room and the player has walked in.
    /// </summary>
    static void EnterForest(PlayerObject player)
    {
        var logic = GameManager.GetManager<LogicManager>();
        Assert.True(WalkUntil(Vector2.down, () => SceneManager.GetActiveScene().name.StartsWith("Forest"), 5f));
        Assert.True(EngineHost.RunUntil(() => logic.IsGameStart() && !CutsceneManager.Instance.IsCutSceneRunning, 3f, Frame));
    }

    /// <summary>
    /// Walks player 0 out of the current room by the exit toward a neighbour the map joins it to
    /// (the given one, else the first), and waits until the player has walked into that room.
    /// </summary>
    static RoomNode GoToNeighbour(PlayerObject player, RoomScenes rooms, RoomNode next = null)
    {
        var level = GameManager.GetManager<LevelManager>();
        if (next == null)
        {
            foreach (Vector3Int dir in level.CurrentRoom.connectDirs)
            {
                RoomNode node = level.Map.GetNode(level.CurrentRoom.pos + dir);
                if (node != null && !node.IsVirtual && level.Map.GetCorridor(level.CurrentRoom, node) != null)
                {
                    next = node;
                    break;
                }
            }
        }
        Assert.NotNull(next);
        RoomExit.Location location = RoomExit.GetLocationByDirection(next.pos - level.CurrentRoom.pos);
        string scene = next.sceneName;
        Assert.True(WalkTo(player, rooms.exits[location].transform.position, () => SceneManager.GetActiveScene().name == scene, 5f));
        WaitForEntry();
        return level.CurrentRoom;
    }

    /// <summary>Waits while the room's entry walk runs after a room scene has loaded.</summary>
    static void WaitForEntry()
    {
        Assert.True(EngineHost.RunUntil(() => CutsceneManager.Instance.IsCutSceneRunning, 2f, Frame));
        Assert.True(EngineHost.RunUntil(() => !CutsceneManager.Instance.IsCutSceneRunning, 3f, Frame));
    }

    /// <summary>
    /// A monster's bullet fired at the player from two units to the right, with this damage.
    /// </summary>
    static void Shoot(PlayerObject player, float damage)
    {
        var emitter = new GameObject("MonsterGun").AddComponent<BulletEmitter>();
        emitter.transform.position = player.Center.position + Vector3.right * 2f;
        emitter.damageEntity = Resources.Load<GameObject>("Enemy/Bullet/BulletEnemy");
        emitter.damage = damage;
        emitter.speed = 20;
        emitter.range = 5;
        emitter.Init(-1, Faction.Monster);
        emitter.Emit(Vector2.left);
    }

    /// <summary>
    /// Holds Attack with the fire stick of a pad pushed toward a point until the condition holds.
    /// </summary>
    static bool FireAt(PlayerObject player, Vector3 target, Func<bool> condition, float maxSeconds)
    {
        Vector2 dir = ((Vector2)(target - player.Center.position)).normalized;
        EngineHost.SetAxis(0, "Fire Horizontal", dir.x, Rewired.ControllerType.Joystick);
        EngineHost.SetAxis(0, "Fire Vertical", dir.y, Rewired.ControllerType.Joystick);
        EngineHost.SetButton(0, "Attack", true, Rewired.ControllerType.Joystick);
        try
        {
            return EngineHost.RunUntil(condition, maxSeconds, Frame);
        }
        finally
        {
            EngineHost.SetButton(0, "Attack", false, Rewired.ControllerType.Joystick);
            EngineHost.SetAxis(0, "Fire Horizontal", 0f, Rewired.ControllerType.Joystick);
            EngineHost.SetAxis(0, "Fire Vertical", 0f, Rewired.ControllerType.Joystick);
            EngineHost.Step(Frame);
        }
    }

    /// <summary>Presses and releases an action of player 0; the release is seen a frame later.</summary>
    static void Press(string action, Rewired.ControllerType device = Rewired.ControllerType.Keyboard)
    {
        EngineHost.SetButton(0, action, true, device);
        EngineHost.Step(Frame);
        EngineHost.SetButton(0, action, false, device);
        EngineHost.Step(Frame);
        EngineHost.Step(Frame);
    }

    /// <summary>
    /// Moves the top menu's selection down to the button at this place of its list (from nothing
    /// selected) and submits it, as a pad would.
    /// </summary>
    static void PickMenuButton(int place)
    {
        for (int i = 0; i <= place; i++)
        {
            EngineHost.Run(0.25f, Frame);
            EngineHost.SetAxis(0, "UIVertical", -1);
            EngineHost.Step(Frame);
            EngineHost.SetAxis(0, "UIVertical", 0);
        }
        EngineHost.Step(Frame);
        Press("UISubmit");
    }

    /// <summary>Holds the move stick of player 0 until the condition holds.</summary>
    static bool WalkUntil(Vector2 dir, Func<bool> condition, float maxSeconds)
    {
        EngineHost.SetAxis(0, "Horizontal", dir.x);
        EngineHost.SetAxis(0, "Vertical", dir.y);
        try
        {
            return EngineHost.RunUntil(condition, maxSeconds, Frame);
        }
        finally
        {
            EngineHost.SetAxis(0, "Horizontal", 0);
            EngineHost.SetAxis(0, "Vertical", 0);
        }
    }

    /// <summary>
    /// Steers player 0 toward a point (first along x, then along y) until the condition holds.
    /// </summary>
    static bool WalkTo(PlayerObject player, Vector3 target, Func<bool> condition, float maxSeconds)
    {
        try
        {
            return EngineHost.RunUntil(() =>
            {
                if (condition())
                    return true;
                if (player != null)
                {
                    Vector3 d = target - player.transform.position;
                    Vector2 dir = Mathf.Abs(d.x) > 0.2f ? new Vector2(Mathf.Sign(d.x), 0) : new Vector2(0, Mathf.Sign(d.y));
                    EngineHost.SetAxis(0, "Horizontal", dir.x);
                    EngineHost.SetAxis(0, "Vertical", dir.y);
                }
                return false;
            }, maxSeconds, Frame);
        }
        finally
        {
            EngineHost.SetAxis(0, "Horizontal", 0);
            EngineHost.SetAxis(0, "Vertical", 0);
        }
    }

    // ---------------------------------------------------------------------------------------------
    // What the room scenes hold. Scenes have no content, so each is made here as it loads.

    /// <summary>
    /// Builds each scene's objects when the scene loads: the terrain (a Terrain-tagged grid whose
    /// tilemap covers the room, 16 x 12 around the origin) and the room exits with their
    /// locations (a Rest or Boss room keeps the exits its scene is built with; other rooms have
    /// all four, covered by the level manager where the map has no neighbour), and the scripts
    /// of the scenes the jobs pass through: the Basement, the Boss Rush rooms, the ending room,
    /// the tip scene.
    /// </summary>
    sealed class RoomScenes : IDisposable
    {
        public const float ExitX = 7f, ExitY = 5f;
        public readonly Dictionary<RoomExit.Location, RoomExit> exits = new Dictionary<RoomExit.Location, RoomExit>();
        public readonly string dataDir;

        public RoomScenes()
        {
            dataDir = TestGame.Reset();
            Launch();
            SceneManager.sceneLoaded += Build;
        }

        /// <summary>
        /// What the Splash scene sets up before the Basement: the kept input manager and event
        /// system (SplashScene.cs:35-36), and the game manager with every manager.
        /// </summary>
        public static void Launch()
        {
            UnityEngine.Object.DontDestroyOnLoad(UnityEngine.Object.Instantiate(Resources.Load<GameObject>("InputManager")));
            UnityEngine.Object.DontDestroyOnLoad(UnityEngine.Object.Instantiate(Resources.Load<GameObject>("UI/EventSystem")));
            GameManager.GetManager<DataManager>();
        }

        public void Dispose()
        {
            SceneManager.sceneLoaded -= Build;
        }

        void Build(Scene scene, LoadSceneMode mode)
        {
            exits.Clear();
            string name = scene.name;
            if (name == "TipScene")
            {
                MakeTipScene();
                return;
            }
            if (name == "BossRushEnding")
            {
                UnityEngine.Object.Instantiate(Resources.Load<GameObject>("UI/UIBossRushClear"));
                return;
            }
            MakeTerrain();
            RoomExit.Location[] locations;
            if (name == "Basement")
                locations = new[] { RoomExit.Location.Left, RoomExit.Location.Bottom };
            else if (name.EndsWith("Rest1"))
                locations = new[] { RoomExit.Location.Left, RoomExit.Location.Right };
            else if (name.EndsWith("Boss1") || name == "ToBossRushRoom")
                locations = new[] { RoomExit.Location.Bottom, RoomExit.Location.Top };
            else if (name == "BossRushRoom" || name == "EndingRoom")
                locations = new[] { RoomExit.Location.Bottom };
            else
                locations = new[] { RoomExit.Location.Top, RoomExit.Location.Bottom, RoomExit.Location.Left, RoomExit.Location.Right };
            foreach (var location in locations)
                exits[location] = MakeExit(location);
            if (name == "EndingRoom")
                MakeFinalGrass(new Vector3(0, 2f));
            if (name == "ToBossRushRoom")
                MakeStartGameTrigger(new Vector3(0, ExitY - 1.5f), true);
            if (name == "BossRushRoom")
                MakeBossRushRoom(EnemyType.Ahpple, new Vector3(0, 2f));
            if (name == "Basement")
            {
                MakeStartGameTrigger(new Vector3(0, -ExitY + 1.5f), false);
                MakeBasementScene(exits[RoomExit.Location.Left]);
            }
        }

        static void MakeTerrain()
        {
            var terrain = new GameObject("Terrain");
            terrain.tag = "Terrain";
            terrain.AddComponent<Grid>();
            var tiles = new GameObject("Tilemap");
            tiles.transform.SetParent(terrain.transform, false);
            var tilemap = tiles.AddComponent<Tilemap>();
            SetField(tilemap, "m_Origin", new Vector3Int(-8, -6, 0));
            SetField(tilemap, "m_Size", new Vector3Int(16, 12, 1));
        }

        static RoomExit MakeExit(RoomExit.Location location)
        {
            var go = new GameObject("RoomExit" + location);
            go.SetActive(false);
            go.layer = LayerMask.NameToLayer("Trigger");
            Vector3Int inward = RoomExit.GetInDirection(location);
            go.transform.position = new Vector3(-inward.x * ExitX, -inward.y * ExitY);
            var box = go.AddComponent<BoxCollider2D>();
            box.isTrigger = true;
            box.size = inward.x != 0 ? new Vector2(1f, 2.56f) : new Vector2(2.56f, 1f);
            go.AddComponent<SpriteRenderer>();
            var exit = go.AddComponent<RoomExit>();
            exit.exitLocation = location;
            exit.mapCover = new GameObject("MapCover").transform;
            exit.mapCover.SetParent(go.transform, false);
            exit.mapLight = new GameObject("MapLight").transform;
            exit.mapLight.SetParent(go.transform, false);
            go.SetActive(true);
            return exit;
        }

        /// <summary>
        /// The Basement's scene script: its timelines (without assets, so they last no time), the
        /// tent the players walk out of, no character NPCs, the left exit to the Guide.
        /// </summary>
        static BasementScene MakeBasementScene(RoomExit guideExit)
        {
            var go = new GameObject("BasementScene");
            go.SetActive(false);
            var basement = go.AddComponent<BasementScene>();
            basement.intro = Child<UnityEngine.Playables.PlayableDirector>(go, "Intro");
            basement.holding = Child<UnityEngine.Playables.PlayableDirector>(go, "Holding");
            basement.turnTo = Child<UnityEngine.Playables.PlayableDirector>(go, "TurnTo");
            basement.turnBack = Child<UnityEngine.Playables.PlayableDirector>(go, "TurnBack");
            basement.selection = Child<UnityEngine.Playables.PlayableDirector>(go, "Selection");
            basement.tent = Child<Transform>(go, "Tent");
            basement.tent.position = new Vector3(0, 2f);
            basement.bgm = Child<Transform>(go, "BGM").gameObject;
            basement.bgm.SetActive(false);
            basement.npcs = new NPCCharacter[0];
            basement.logoEN = Child<Animator>(go, "LogoEN").gameObject;
            basement.logoCN = Child<Animator>(go, "LogoCN").gameObject;
            basement.guideRoomExit = guideExit;
            basement.hideInMultiPlayer = new GameObject[0];
            go.SetActive(true);
            return basement;
        }

        /// <summary>
        /// The ending room's grass: a creature that bursts after maxCount hits, with its camera and
        /// its ending. The ending's timeline has no asset, so it is over at once and its result
        /// board (the UIGameClear window) is what the ending shows.
        /// </summary>
        static FinalGrass MakeFinalGrass(Vector3 position)
        {
            var go = new GameObject("FinalGrass");
            go.SetActive(false);
            go.layer = LayerMask.NameToLayer("Enemy");
            go.transform.position = position;
            go.AddComponent<NetworkIdentity>();
            go.AddComponent<MeshRenderer>();
            go.AddComponent<Spine.Unity.SkeletonAnimation>();
            go.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
            go.AddComponent<CircleCollider2D>().radius = 0.5f;
            go.AddComponent<BehaviorDesigner.Runtime.BehaviorTree>();
            Child<Transform>(go, "Center").localPosition = new Vector3(0, 0.5f);
            var hitbox = Child<BoxCollider2D>(go, "Hitbox");
            hitbox.gameObject.layer = LayerMask.NameToLayer("Enemy");
            hitbox.isTrigger = true;
            hitbox.offset = new Vector2(0, 0.5f);
            hitbox.size = new Vector2(1.5f, 1.5f);
            var grass = go.AddComponent<FinalGrass>();
            grass.key = "final_grass";
            SetField(grass, "faction", Faction.Monster);
            SetField(grass, "hpMax", 1000f);
            grass.maxCount = 3;
            grass.virtualCamera = Child<Cinemachine.CinemachineVirtualCamera>(go, "GrassCamera");
            grass.hurtDt = go.AddComponent<DG.Tweening.DOTweenAnimation>();
            grass.ending = new GameObject("Ending");
            grass.ending.SetActive(false);
            UnityEngine.Object.Instantiate(Resources.Load<GameObject>("UI/UIGameClear"), grass.ending.transform);
            go.SetActive(true);
            return grass;
        }

        /// <summary>
        /// The Boss Rush room with one wave: one monster of this type at this place.
        /// </summary>
        static BossRushRoom MakeBossRushRoom(EnemyType type, Vector3 position)
        {
            var go = new GameObject("BossRushRoom");
            go.SetActive(false);
            go.AddComponent<NetworkIdentity>();
            var room = go.AddComponent<BossRushRoom>();
            var layer = Child<EnemySpawnLayer>(go, "Layer1");
            var spawn = Child<EnemySpawn>(layer.gameObject, "Spawn");
            spawn.transform.position = position;
            spawn.type = type;
            spawn.addedTypes = new EnemyType[0];
            room.layers = new[] { layer };
            room.roundStartAni = Child<RectTransform>(go, "RoundStart").gameObject;
            room.roundStartAni.SetActive(false);
            room.clearAni = Child<RectTransform>(go, "Clear").gameObject;
            room.clearAni.SetActive(false);
            room.numberImage = Child<UnityEngine.UI.Image>(room.roundStartAni, "Number");
            room.bossIcons = new List<GameObject> { Child<RectTransform>(room.roundStartAni, "Boss").gameObject };
            room.leaderIcons = new List<GameObject> { Child<RectTransform>(room.roundStartAni, "Leader").gameObject };
            room.rounds = new[] { new RoundSetting { numberSprite = Resources.Load<Sprite>("Textures/BossRush/round_1"), enemyCount = new Vector2Int(0, 1) } };
            room.winCamera = Child<Cinemachine.CinemachineVirtualCamera>(go, "WinCamera");
            room.winCamera.gameObject.SetActive(false);
            go.SetActive(true);
            NetworkServer.Spawn(go);
            return room;
        }

        /// <summary>
        /// The tip scene's script, with one tip page (and its button) for each tip type.
        /// </summary>
        static TipScene MakeTipScene()
        {
            var go = new GameObject("TipScene");
            go.SetActive(false);
            var tipScene = go.AddComponent<TipScene>();
            tipScene.fadeOutBg = Child<UnityEngine.UI.Image>(go, "FadeOutBg");
            var types = (TipType[])Enum.GetValues(typeof(TipType));
            tipScene.tipConfigs = new Tip[types.Length];
            for (int i = 0; i < types.Length; i++)
            {
                var page = Child<RectTransform>(go, types[i].ToString()).gameObject;
                page.SetActive(false);
                tipScene.tipConfigs[i] = new Tip { type = types[i], go = page, button = Child<UnityEngine.UI.Button>(page, "Button") };
            }
            go.SetActive(true);
            return tipScene;
        }

        static T Child<T>(GameObject parent, string name) where T : Component
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            return child.GetComponent<T>() ?? child.AddComponent<T>();
        }

        public static StartGameTrigger MakeStartGameTrigger(Vector3 position, bool isBossRush)
        {
            var go = new GameObject("StartGameTrigger");
            go.layer = LayerMask.NameToLayer("Trigger");
            go.transform.position = position;
            var box = go.AddComponent<BoxCollider2D>();
            box.isTrigger = true;
            box.size = new Vector2(4f, 1f);
            var trigger = go.AddComponent<StartGameTrigger>();
            trigger.isBossRush = isBossRush;
            return trigger;
        }
    }

    /// <summary>Sets a serialized field, as the scene's data would.</summary>
    static void SetField(object target, string name, object value)
    {
        for (Type type = target.GetType(); type != null; type = type.BaseType)
        {
            FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
            if (field != null)
            {
                field.SetValue(target, value);
                return;
            }
        }
        throw new MissingFieldException(target.GetType().Name, name);
    }
}
