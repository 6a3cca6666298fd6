/*
 * Runs the game's session lifecycle on top of Mirror networking: preparing, starting, pausing,
 * ending a run, the players' SCPlayer records, the list of living monsters, the selected hard
 * modes and the inventory. Init hooks creature events and scene loads, and Update polls menu and
 * map input, then on the server ends the run when no player creature is alive. PrepairGame and
 * StartGame move a run forward, and StartGame loads the hard modes. GameOver, GameSuspend,
 * GameFinish and BackToBasement all go through GameEnd, which resets the flags and unloads those
 * modes. Serialize, Deserialize and LoadData carry hard modes and inventory between sessions, and
 * the small Event classes at the end are what it raises.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Mirror;
using DG.Tweening;
using Rewired;
using SimpleJSON;
using System.Collections;
using System.Collections.Generic;
using System;

namespace NorbeVex
{
    public class LogicManager : IManager
    {
        /// <summary>
        /// Non-player creatures seen through CreatureBornEvent; each is removed on its
        /// CreatureDeadEvent, and the list is cleared on every scene load.
        /// </summary>
        public List<CreatureObject> monsterList;
        /// <summary>
        /// Live list handed out by GetPlayers and OnPlayersChange; ResetPlayer swaps in a new
        /// instance, so a reference taken earlier no longer tracks changes.
        /// </summary>
        private List<SCPlayer> players;
        private Inventory inventory;

        /// <summary>
        /// When this is 2, OnCreatureBorn gives bosses and leader creatures extra max HP.
        /// </summary>
        public int localTeamSize = 1;
        /// <summary>
        /// Counts selected hard modes, e.g. three chosen modes give 3; LoadHardMode uses the same
        /// count for the core upgrade, and GameFinishEvent.IsHardMode tests it against zero.
        /// </summary>
        public int HardModeDegree
        {
            get
            {
                return hardModeList.Count;
            }
        }

        public bool IsPausing
        {
            get
            {
                return isPausing;
            }
        }

        /// <summary>
        /// Holds the selection even outside a run; its modes are loaded only by LoadHardMode, and
        /// GameEnd unloads them without clearing the list.
        /// </summary>
        private List<GameMode> hardModeList = new List<GameMode>();

        private bool isPrepair = false;
        private bool isPlaying = false;

        private bool isGameOver = false;
        private bool isBossRush = false;

        /// <summary>
        /// Set and cleared per key by PauseGame and ResumeGame, and tested as a bool to decide when
        /// time scale and pause events change.
        /// </summary>
        private MultiBool isPausing = new MultiBool();

        /// <summary>
        /// Set by WaitStartGame and consumed by the next OnSceneLoad.
        /// </summary>
        private bool isWaitStartGame = false;

        /// <summary>
        /// Loaded on its own, outside hardModeList, only for boss-rush runs.
        /// </summary>
        private BossRushGameMode bossRushGameMode = new BossRushGameMode();

        public event Action<List<SCPlayer>> OnPlayersChange;

        /// <summary>
        /// Must be called before use: it creates the lists and inventory the other methods
        /// dereference.
        /// </summary>
        public void Init()
        {
            EventDispatcher.Instance.AddListener<CreatureBornEvent>(OnCreatureBorn);
            EventDispatcher.Instance.AddListener<CreatureDeadEvent>(OnCreatureDead);

            SceneManager.sceneLoaded += OnSceneLoad;

            monsterList = new List<CreatureObject>();

            players = new List<SCPlayer>();

            inventory = new Inventory();
            inventory.Init();

            isPrepair = false;
            isPlaying = false;
            // Starting as game over keeps Update's death check from running until PrepairGame or
            // StartGame.
            isGameOver = true;
        }

        /// <summary>
        /// Undoes Init's subscriptions; skipping it leaves the event and scene handlers bound to
        /// this instance.
        /// </summary>
        public void Release()
        {
            EventDispatcher.Instance.RemoveListener<CreatureBornEvent>(OnCreatureBorn);
            EventDispatcher.Instance.RemoveListener<CreatureDeadEvent>(OnCreatureDead);

            SceneManager.sceneLoaded -= OnSceneLoad;

            inventory.Release();
        }

        public void Update()
        {
            if (ClientManager.Instance == null)
            {
                return;
            }
            // This local shadows the players field, so the death check below uses this.players
            // explicitly.
            IList<Player> players = ReInput.players.AllPlayers;

            for (int i = 0; i < players.Count; i++)
            {
                if (players[i].GetButtonUp("Menu"))
                {
                    // With a UI window on top the press is ignored, and either break means at most
                    // one Menu or Map press is handled per frame.
                    if (GameManager.GetManager<UIManager>().TopUI != null)
                    {
                        break;
                    }
                     
                    ClientManager.Instance.CmdOpenMenu(NetworkServer.active);
                    break;
                }
                else if (players[i].GetButtonUp("Map"))
                {
                    if (GameManager.GetManager<UIManager>().TopUI != null)
                    {
                        break;
                    }
                    ClientManager.Instance.CmdOpenMap(NetworkServer.active);
                    break;
                }
            }

            // The death check runs only on the server, and only while preparing or playing.
            if (!NetworkServer.active)
            {
                return;
            }

            if (isGameOver)
            {
                return;
            }

            if (isPrepair || isPlaying ) 
            {
                // With an empty player list allDead stays true, so GameOver fires as well.
                bool allDead = true;
                foreach (var player in this.players)
                {
                    if (player.creature.isAlive)
                    {
                        allDead = false;
                    }
                }
                if (allDead && !isGameOver) 
                {
                    EventDispatcher.Instance.Raise(new AllPlayerDeadEvent());
                    // GameOver reaches GameEnd, which sets isGameOver, so this fires once per run.
                    GameOver();
                }
            }
        }

        public bool IsGamePrepair()
        {
            return isPrepair;
        }

        public bool IsGameStart()
        {
            return isPlaying;
        }

        public bool IsGameOver()
        {
            return isGameOver;
        }

        public bool IsBossRush()
        {
            return isBossRush;
        }

        /// <summary>
        /// Sets the flags before generating the basement map so that listeners of GamePrepairEvent
        /// see the prepare state.
        /// </summary>
        public void PrepairGame()
        {
            isPrepair = true;
            isPlaying = false;
            isGameOver = false;

            GameManager.GetManager<LevelManager>().GenerateBasementMap();
            EventDispatcher.Instance.Raise(new GamePrepairEvent());
        }

        /// <summary>
        /// Doesn't start anything; OnSceneLoad sees the flag after the next scene load and runs
        /// StartGame through WaitForStartGame.
        /// </summary>
        public void WaitStartGame(bool isBossRush = false)
        {
            this.isBossRush = isBossRush;
            isWaitStartGame = true;
        }

        /// <summary>
        /// Prepares first if needed; isPrepair stays true during play, so both flags are set while
        /// a run is in progress.
        /// </summary>
        public void StartGame(bool isBossRush = false)
        {
            if (!isPrepair)
            {
                PrepairGame();
            }

            isPlaying = true;
            isGameOver = false;
            this.isBossRush = isBossRush;
            LoadHardMode(isBossRush);

            EventDispatcher.Instance.Raise(new GameStartEvent());
        }

        /// <summary>
        /// Shared teardown for every way a run ends; hardModeList itself is kept for the next run.
        /// </summary>
        public void GameEnd()
        {
            isPrepair = false;
            isPlaying = false;
            isGameOver = true;
            isBossRush = false;

            UnloadHardMode();

            EventDispatcher.Instance.Raise(new MapCloseEvent());
            EventDispatcher.Instance.Raise(new GameEndEvent());
        }

        /// <summary>
        /// Coins become core before GameEnd, and RpcWaitSave goes out last, after all end events
        /// are raised.
        /// </summary>
        public void GameOver()
        {
            ClientManager.Instance.RpcGameOver();
            CoinToCore();
            GameManager.GetManager<UIManager>().OpenUIWindow(GlobalConstant.KeyUIGameOver);
            BGMManager.SharedInstance.StopBGM();
            GameEnd();

            EventDispatcher.Instance.Raise(new GameOverEvent());

            ClientManager.Instance.RpcWaitSave();
        }

        /// <summary>
        /// Unlike GameOver and GameFinish, this converts no coins; BackToBasement calls GameEnd
        /// again, so its MapCloseEvent and GameEndEvent are raised a second time.
        /// </summary>
        public void GameSuspend()
        {
            GameEnd();

            EventDispatcher.Instance.Raise(new GameSuspendEvent());

            BackToBasement();

            ClientManager.Instance.RpcWaitSave();
        }

        /// <summary>
        /// HardModeDegree is still valid after GameEnd because the list isn't cleared;
        /// GetCharacters needs at least one player.
        /// </summary>
        public void GameFinish(bool isBossRush = false)
        {
            ClientManager.Instance.RpcCoinToCore();
            CoinToCore();
            GameEnd();

            var gameFinishEvent = new GameFinishEvent(isBossRush, HardModeDegree, GetCharacters().ToArray(), players.Count);
            EventDispatcher.Instance.Raise(gameFinishEvent);

            ClientManager.Instance.RpcWaitSave();
        }

        /// <summary>
        /// Only the first key to pause sets time scale to 0, clears each creature's interaction on
        /// clients and raises GamePauseEvent; later keys are only recorded.
        /// </summary>
        public void PauseGame(string key)
        {
            if (!isPausing)
            {
                Time.timeScale = 0f;
                if (NetworkClient.active)
                {
                    foreach (var player in players)
                    {
                        if (player.creature != null)
                        {
                            player.creature.UpdateInteraction(null);
                        }
                    }
                }
                EventDispatcher.Instance.Raise(new GamePauseEvent());
            }
            isPausing.SetTrue(key);
        }

        /// <summary>
        /// Time resumes only once the flag reads false after this key is cleared.
        /// </summary>
        public void ResumeGame(string key)
        {
            isPausing.SetFalse(key);
            if (!isPausing)
            {
                Time.timeScale = 1f;
                EventDispatcher.Instance.Raise(new GameResumeEvent());
            }
        }

        /// <summary>
        /// If any player has lost its creature, the whole session goes back to the basement;
        /// otherwise the server reloads the basement flagged as a restart, and a client goes back
        /// to it.
        /// </summary>
        public void RestartGame()
        {
            foreach (var player in players)
            {
                if (player.creature == null)
                {
                    BackToBasement();
                    return;
                }
            }

            if (!NetworkServer.active)
            {
                BackToBasement();
            }
            else
            {
                BasementScene.IsRestart = true;
                GameManager.GetManager<LevelManager>().WaitResetGame();
                SceneStorageManager.SharedInstance.LoadNewScene("Basement", null);
            }


        }

        /// <summary>
        /// ClearPlayer is deferred to the scene-loaded callback, so creatures survive until the
        /// basement has loaded.
        /// </summary>
        public void BackToBasement()
        {
            GameEnd();
            BasementScene.WillShowIntro = true;
            if (NetworkServer.active)
            {
                ClientManager.Instance.RpcSetBasementWillShowIntro();
            }

            SceneStorageManager.SharedInstance.LoadNewScene("Basement", () =>
            {
                ClearPlayer();
            });
        }

        public void ExitGame()
        {
            Application.Quit();
        }

        public List<GameMode> GetHardModes()
        {
            return hardModeList;
        }

        /// <summary>
        /// Unloads before replacing the list so that modes loaded from the old selection are
        /// unloaded; the new ones load at once only during play.
        /// </summary>
        public void SetHardModes(List<GameMode> list)
        {
            UnloadHardMode();

            hardModeList.Clear();
            hardModeList.AddRange(list);

            if (isPlaying)
            {
                LoadHardMode(isBossRush);
            }
        }

        /// <summary>
        /// The isLoad checks let this be called repeatedly without loading a mode twice.
        /// </summary>
        public void LoadHardMode(bool isBossRush)
        {
            if (NetworkServer.active)
            {
                ClientManager.Instance.RpcLoadHardMode(isBossRush);
            }
            if (isBossRush && !bossRushGameMode.isLoad)
            {
                bossRushGameMode.Load();
            }
            foreach (GameMode mode in hardModeList)
            {
                if (!mode.isLoad)
                {
                    mode.Load();
                }
            }
            // The core upgrade follows the mode count; UnloadHardMode resets it to 1.
            GameManager.GetManager<LootManager>().UpgradeCore = HardModeAltar.GetCoreUpgrade(hardModeList.Count);
        }

        public void UnloadHardMode()
        {
            if (NetworkServer.active)
            {
                ClientManager.Instance.RpcUnloadHardMode();
            }
            if (bossRushGameMode.isLoad)
            {
                bossRushGameMode.Unload();
            }
            foreach (GameMode mode in hardModeList)
            {
                if (mode.isLoad)
                {
                    mode.Unload();
                }
            }
            GameManager.GetManager<LootManager>().UpgradeCore = 1f;
        }

        /// <summary>
        /// A mode is recognised by its describeTerm string.
        /// </summary>
        public bool IsHeartMode()
        {
            return GetHardModes().FindAll((x) => x.describeTerm == "hardMode_5hearts").Count > 0;
        }

        /// <summary>
        /// Integer division drops the remainder: with 250 coin score, a rate of 100 and 3 free
        /// score, Core grows by 2 + 3 = 5.
        /// </summary>
        public void CoinToCore()
        {
            var dataManager = GameManager.GetManager<DataManager>();
            var statisticManager = GameManager.GetManager<StatisticManager>();
            float duration = 0;
            int totalScore = 0;
            int coinScore = 0;
            int freeScore = 0;
            statisticManager.GetOnceData(ref duration, ref totalScore, ref coinScore, ref freeScore);

            dataManager.Core = dataManager.Core + (coinScore / GlobalConstant.Setting_CoinToCoreRate + freeScore);
        }

        /// <summary>
        /// Without a connection the first server connection owns the player; the prefab loads from
        /// Resources at "Player/" plus the character name and, without a position, spawns at the
        /// origin.
        /// </summary>
        public GameObject CreatePlayer(int playerId, Character character, NetworkConnection con = null, Vector3? pos = null)
        {
            if (con == null)
            {
                con = NetworkServer.connections[0];
            }
            var playerGO = GameObject.Instantiate<GameObject>(Resources.Load<GameObject>("Player/" + character));
            playerGO.transform.position = pos ?? (Vector3)Vector2.zero;

            NetworkServer.Spawn(playerGO, con);
            ClientManager.Instance.RpcDontDestroyOnLoad(playerGO);

            InitPlayer(playerGO, playerId, character, con);

            return playerGO;
        }

        /// <summary>
        /// The old record leaves both lists before the new player is made with the same playerId
        /// and connection.
        /// </summary>
        public GameObject ReplacePlayer(SCPlayer oldPlayer, Character newCharater, Vector3 pos)
        {
            players.Remove(oldPlayer);
            ClientManager.Instance.RemoveSCPlayer(oldPlayer);
            oldPlayer.DestroyCreature();

            return CreatePlayer(oldPlayer.playerId, newCharater, oldPlayer.con, pos);
        }

        /// <summary>
        /// Registers the record with both lists before PlayerObject.Init and SCPlayer.Setup run,
        /// then notifies listeners.
        /// </summary>
        public void InitPlayer(GameObject playerGO, int playerId, Character character, NetworkConnection con)
        {
            var playerObject = playerGO.GetComponent<PlayerObject>();
            var SCPlayer = new SCPlayer(playerId, character, playerObject, con);
            players.Add(SCPlayer);
            ClientManager.Instance.AddSCPlayer(SCPlayer);
            playerObject.Init();
            SCPlayer.Setup();

            OnPlayersChange?.Invoke(players);
        }

        public List<SCPlayer> GetPlayers()
        {
            return players;
        }

        public void AddPlayer(SCPlayer player)
        {
            players.Add(player);
            OnPlayersChange?.Invoke(players);
        }

        public void RemovePlayer(SCPlayer player)
        {
            players.Remove(player);
            OnPlayersChange?.Invoke(players);
        }
    
        /// <summary>
        /// Matches by reference against each record's creature and returns null when none matches.
        /// </summary>
        public NetworkConnection GetPlayerConnection(PlayerObject playerObject)
        {
            foreach (var player in GetPlayers())
            {
                if (player.creature == playerObject)
                {
                    return player.con;
                }
            }
            return null;
        }

        /// <summary>
        /// Reads at most the first two players, and needs at least one; players[0] fails on an
        /// empty list.
        /// </summary>
        public List<Character> GetCharacters()
        {
            List<Character> characters = new List<Character>
            {
                players[0].character
            };
            if (players.Count > 1)
            {
                characters.Add(players[1].character);
            }

            return characters;
        }

        /// <summary>
        /// Keeps copies of the old records, then rebuilds every player on a fresh list at its old
        /// creature's position before destroying the old creature.
        /// </summary>
        public void ResetPlayer()
        {
            List<SCPlayer> olderPlayers = new List<SCPlayer>();
            foreach (var item in players)
            {
                olderPlayers.Add(item);
            }
            ClientManager.Instance.ClearSCPlayer();
            players = new List<SCPlayer>();
            for (int i = 0; i < olderPlayers.Count; i++)
            {
                var newPlayer = CreatePlayer(olderPlayers[i].playerId, olderPlayers[i].character, olderPlayers[i].con);
                if (olderPlayers[i].creature != null)
                {
                    newPlayer.transform.position = olderPlayers[i].creature.transform.position;
                }
                olderPlayers[i].DestroyCreature();
            }
        }

        public void ClearPlayer()
        {
            for (int i = 0; i < players.Count; i++)
            {
                players[i].DestroyCreature();
            }
            players.Clear();
            if (NetworkServer.active)
            {
                ClientManager.Instance.ClearSCPlayer();
            }
            OnPlayersChange?.Invoke(players);
        }


        public Inventory GetInventory()
        {
            return inventory;
        }

        public void ResetInventory()
        {
            inventory.Reset();
        }

        /// <summary>
        /// Walks from the end so that entries removed from monsterList during the loop, as
        /// OnCreatureDead does, don't shift unvisited ones.
        /// </summary>
        public void KillAllMonsters()
        {
            for (int i = monsterList.Count - 1; i >= 0; i--)
            {
                monsterList[i].TryDead(false);
            }
        }

        private void OnCreatureBorn(CreatureBornEvent e)
        {
            if (e.creature.Faction == Faction.Player)
            {
                return;
            }
            // A boss or leader with HpMax 300 gets MaxHPChange(100) in a two-player team.
            if (localTeamSize == 2 && 
                (e.creature is BossObject || e.creature.IsLeader))
            {
                e.creature.MaxHPChange(e.creature.HpMax / 3f);
            }
            monsterList.Add(e.creature);
        }

        private void OnCreatureDead(CreatureDeadEvent e)
        {
            if (e.creature.Faction == Faction.Player)
            {
                return;
            }
            monsterList.Remove(e.creature);

            // The count sent is the number left after this removal.
            EventDispatcher.Instance.Raise(new MonsterReduceEvent(monsterList.Count));
        }

        private void OnSceneLoad(Scene s, LoadSceneMode m)
        {
            if (isWaitStartGame)
            {
                // The flag is cleared after the coroutine is queued, so one WaitStartGame call
                // starts at most one game.
                GlobalFunction.StartCoroutine(WaitForStartGame(), true);
                isWaitStartGame = false;
            }

            // Every scene load forgets tracked monsters, because the old scene's creatures are
            // gone.
            monsterList.Clear();
        }

        IEnumerator WaitForStartGame()
        {
            // Waits for every client to report ready, then one more frame before starting.
            yield return new WaitUntil(() => JRNetworkManager.Instance.IsClientsReady);
            yield return 0;

            StartGame(isBossRush);
        }

        public JSONNode Serialize()
        {
            var json = new JSONObject();
            var gameModeArray = new JSONArray();
            foreach (var mode in hardModeList)
            {
                gameModeArray.Add(mode.Serialize());
            }
            json["GameModes"] = gameModeArray;
            json["Inventory"] = inventory.Serialize();
            return json;
        }

        /// <summary>
        /// Init is not called on the result, so only hardModeList and inventory are set; LoadData
        /// copies them into a live manager.
        /// </summary>
        public static LogicManager Deserialize(JSONNode json)
        {
            LogicManager result = new LogicManager();
            List<GameMode> gameModeArray = new List<GameMode>();
            foreach (var item in json["GameModes"])
            {
                gameModeArray.Add(GameMode.Deserialize(item.Value));
            }
            result.SetHardModes(gameModeArray);
            result.inventory = Inventory.Deserialize(json["Inventory"]);
            return result;
        }

        /// <summary>
        /// The hard modes are copied over by reference, while this manager adopts the other's
        /// inventory object outright after releasing its own.
        /// </summary>
        public void LoadData(LogicManager manager)
        {
            UnloadHardMode();
            SetHardModes(manager.hardModeList);

            if (inventory != null)
            {
                inventory.Release();
            }
            inventory = manager.inventory;
            inventory.Init();
        }


    }

    public class GamePrepairEvent : Event
    {

    }
    public class GameStartEvent : Event
    {

    }

    public class GamePauseEvent : Event
    {

    }

    public class GameResumeEvent : Event
    {

    }

    public class AllPlayerDeadEvent : Event
    {

    }

    /// <summary>
    /// count is the number of monsters still alive when it is raised.
    /// </summary>
    public class MonsterReduceEvent : Event
    {
        public int count;

        public MonsterReduceEvent(int count)
        {
            this.count = count;
        }
    }

    public class GameEndEvent : Event
    {

    }

    public class GameOverEvent : Event
    {

    }

    public class GameSuspendEvent : Event
    {

    }

    /// <summary>
    /// Raised by GameFinish with the run's summary: boss rush, hard-mode count, at most two
    /// characters and the player count.
    /// </summary>
    public class GameFinishEvent : Event
    {
        public bool isBossRush;
        public int hardModeDegree;
        public Character[] characters;
        public int teamSize;
        public bool IsHardMode => hardModeDegree > 0;

        public GameFinishEvent(bool isBossRush, int hardModeDegree, Character[] characters, int teamSize) : base()
        {
            this.isBossRush = isBossRush;
            this.hardModeDegree = hardModeDegree;
            this.characters = characters;
            this.teamSize = teamSize;
        }
    }

}
