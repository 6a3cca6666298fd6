/*
 * Runs the progression through levels and rooms. It generates a room map for each level, tracks
 * the current room, and on an active server mirrors map, room and monument-timer changes to
 * clients through ClientManager RPCs. An ExitRoomEvent leads to one of three loads: the
 * neighbouring room through a corridor, a bridge or end map after a boss room, or the next entry
 * of levelTypeList after a rest room. Every Unity scene load runs InitRoom, which rescans
 * pathfinding and, once clients are ready, covers and locks exits and walks players in through a
 * chosen exit. Registered tasks keep every exit closed while any remain. Init must run to hook the
 * events and Release to unhook them, and Serialize, Deserialize and LoadData save and restore the
 * state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using NorbeVex;
using UnityEngine.SceneManagement;
using Mirror;
using Pathfinding;
using SimpleJSON;

namespace NorbeVex
{
    /// <summary>
    /// Lifecycle is Init, then Update called per frame, then Release; the rest is driven by events,
    /// scene loads and calls from other managers.
    /// </summary>
    public class LevelManager : IManager
    {
        private RoomNode currentRoom;
        /// <summary>
        /// Only the server pushes the new room to clients: its position when non-null, otherwise a
        /// clear RPC. Deserialize and LoadData write the backing field directly, so those
        /// assignments send no RPC.
        /// </summary>
        public RoomNode CurrentRoom
        {
            get=>currentRoom;
            set
            {
                currentRoom=value;
                if(NetworkServer.active)
                {
                    if(currentRoom!=null)
                        ClientManager.Instance.RpcSyncCurrentRoom(currentRoom.pos);
                    else
                        ClientManager.Instance.RpcClearCurrentRoom();
                }
            }
        }

        /// <summary>
        /// ResetLevel sets both shop flags back to false, and Serialize stores them with the save.
        /// </summary>
        public bool IsShopFree { get; set; }
        public bool IsWeaponIncreaseDiscount { get; set; }
        /// <summary>
        /// A mode is loaded when added through AddGameMode and unloaded when ResetGameMode runs.
        /// </summary>
        private List<GameMode> gamemodes = new List<GameMode>();
        /// <summary>
        /// Saved as integer enum values and emptied only by OnGameEnd.
        /// </summary>
        public List<TrapCage.Task> cageTasks = new List<TrapCage.Task>();


        /// <summary>
        /// Fired when the scene started by LoadLevel finishes loading, and by GenerateBasementMap
        /// and LoadData. Bridge, end and boss-rush loads do not fire it.
        /// </summary>
        public Action<LevelCategory> OnLevelLoaded;
        private LevelMap map;
        /// <summary>
        /// On the server each assignment, including null, is sent to clients through SyncMap.
        /// </summary>
        public LevelMap Map
        {
            get => map;
            set
            {
                map = value;
                if (NetworkServer.active)
                {
                    ClientManager.Instance.SyncMap(map);
                }
            }
        }
        /// <summary>
        /// Raised by InitRoomInvoke with the type of the current room.
        /// </summary>
        public event Action<RoomCategory> OnInitRoom;

        private MonumentTimeTask monumentTimeTask;
        /// <summary>
        /// Every Generate*Map method sets this to null first, so a timer task only exists on a map
        /// that registers one again.
        /// </summary>
        public MonumentTimeTask MonumentTimeTask
        {
            get => monumentTimeTask;
            set
            {
                monumentTimeTask = value;
                if (NetworkServer.active)
                {
                    ClientManager.Instance.SyncMonumentTimeTask(monumentTimeTask);
                }
            }
        }

        /// <summary>
        /// sceneLoaded fires for every scene, so InitRoom also runs for scenes that are not rooms.
        /// </summary>
        public void Init()
        {
            EventDispatcher.Instance.AddListener<ExitRoomEvent>(OnExitRoom);
            EventDispatcher.Instance.AddListener<GamePrepairEvent>(OnGamePrepair);
            EventDispatcher.Instance.AddListener<GameEndEvent>(OnGameEnd);
            SceneManager.sceneLoaded += InitRoom;
        }

        public void Release()
        {
            EventDispatcher.Instance.RemoveListener<ExitRoomEvent>(OnExitRoom);
            EventDispatcher.Instance.RemoveListener<GamePrepairEvent>(OnGamePrepair);
            EventDispatcher.Instance.RemoveListener<GameEndEvent>(OnGameEnd);
            SceneManager.sceneLoaded -= InitRoom;
        }

        /// <summary>
        /// Debug hotkeys are read only while SCTest.IsEnable is set. Each level jump returns at
        /// once, so at most one jump happens per frame. F12 starts the game if needed and loads the
        /// boss room of the current map.
        /// </summary>
        public void Update()
        {
            if (SCTest.IsEnable)
            {
                if (Input.GetKeyDown(KeyCode.F5))
                {
                    RuntimeTestWindow.SharedInstance.Pop();
                }

                if (Input.GetKeyDown(KeyCode.F7))
                {
                    JumpFinalLevel();
                    return;
                }

                if (Input.GetKeyDown(KeyCode.F8))
                {
                    JumpForestLevel();
                    return;
                }

                if (Input.GetKeyDown(KeyCode.F9))
                {
                    JumpDesertLevel();
                    return;
                }

                if (Input.GetKeyDown(KeyCode.F10))
                {
                    JumpSnowWorldLevel();
                    return;
                }

                if (Input.GetKeyDown(KeyCode.F11))
                {
                    JumpMushroomLevel();
                    return;
                }

                if (Input.GetKeyDown(KeyCode.F12))
                {
                    TryStartGame();
                    LoadRoom(RoomCategory.Boss);
                }
            }
        }

        /// <summary>
        /// Ignored while a scene is loading, so repeated exit triggers during a transition cannot
        /// start a second load. The neighbour sits at the current position plus the opposite
        /// direction of the exit used, and it is loaded only if it exists, is not virtual and is
        /// joined to this room by a corridor. The round is saved whichever branch runs, including
        /// when none matches.
        /// </summary>
        private void OnExitRoom(ExitRoomEvent e)
        {
            if (SceneStorageManager.SharedInstance.IsLoading)
                return;
            LastExitLocation = e.exitLocation;

            Vector3Int contraryDir = CurrentRoom.pos + RoomExit.GetContraryInDirection(e.exitLocation);
            if (Map.nodes.ContainsKey(contraryDir) && !Map.nodes[contraryDir].IsVirtual
                && Map.GetCorridor(CurrentRoom, Map.nodes[contraryDir]) != null)
            {
                LoadRoom(Map.nodes[contraryDir], e.exitLocation);
            }
            else if (CurrentRoom.type == RoomCategory.Boss)
            {
                // After a boss, a bridge map follows while levels remain; when the list is empty
                // the end map is loaded instead.
                if(levelTypeList.Count!=0)
                    LoadBridgeRoom();
                else
                {
                    LoadEndRoom();
                }
            }
            else if(CurrentRoom.type==RoomCategory.Rest)
            {
                // Levels are taken from the front. After OnGamePrepair the first rest room leads
                // to Forest and leaves four entries, with Final last.
                LoadLevel(levelTypeList[0]);
                levelTypeList.RemoveAt(0);
            }

            GameManager.GetManager<DataManager>().SaveRound();
        }

        /// <summary>
        /// Waits until every client is ready, and only the server runs the body. The order is:
        /// apply a pending player reset, drop the previous room's tasks, set exit covers, apply
        /// lockdowns, guide players in, then open loot.
        /// </summary>
        IEnumerator InitRoomCoroutine()
        {
            yield return new WaitUntil(()=>JRNetworkManager.Instance.IsClientsReady);

            if (NetworkServer.active)
            {
                if (isWaitResetGame)
                {
                    GameManager.GetManager<LogicManager>().ResetPlayer();
                    ClientManager.Instance.RpcResetInventory();
                    isWaitResetGame = false;
                }

                // Clearing taskList and queued cutscene tasks here stops tasks from the previous
                // room from keeping the new room locked.
                taskList.Clear();
                CutsceneManager.Instance.ClearTask();

                // In rooms without fixed exits, SetCover gets true only for exits whose opposite
                // direction appears in connectDirs, and false for all others.
                if (CurrentRoom != null && !CurrentRoom.IsFixedExit)
                {
                    for (int i = exitList.Count - 1; i >= 0; i--)
                    {
                        var contraryDir = RoomExit.GetContraryInDirection(exitList[i].exitLocation);
                        if (!CurrentRoom.connectDirs.Contains(contraryDir))
                        {
                            exitList[i].SetCover(false);
                        }
                        else
                        {
                            exitList[i].SetCover(true);
                        }
                    }
                }

                // Every exit whose opposite direction equals a lockdown direction is locked. The
                // inner loop does not stop at the first match, so several exits can lock for one
                // direction.
                if (CurrentRoom != null)
                {
                    for (int i = 0; i < CurrentRoom.lockDownDirs.Count; i++)
                    {
                        for (int j = 0; j < exitList.Count; j++)
                        {
                            if (RoomExit.GetContraryInDirection(exitList[j].exitLocation) == CurrentRoom.lockDownDirs[i])
                            {
                                exitList[j].Lockdown();
                            }
                        }
                    }
                }


                PlayerEnterRoom();

                // With no current room the loot RPC receives Vector3Int.zero, the same origin the
                // generators use for the start room.
                Vector3Int pos = CurrentRoom != null ? CurrentRoom.pos : Vector3Int.zero;
                if (ClientManager.Instance != null)
                {
                    ClientManager.Instance.RpcOpenLootObject(pos);
                }
            }
        }

        /// <summary>
        /// The exit used to leave the previous room. PlayerEnterRoom looks for the exit whose
        /// in-direction equals the opposite of this value, and level, bridge and end loads preset
        /// it to Right or Top.
        /// </summary>
        public RoomExit.Location LastExitLocation { get; set; }

        /// <summary>
        /// Remaining levels in play order, built by OnGamePrepair, the Jump methods or LoadData. It
        /// stays null until one of them runs.
        /// </summary>
        private List<LevelCategory> levelTypeList;

        /// <summary>
        /// Holds the exits of the loaded room, kept up to date through AddRoomExit and
        /// RemoveRoomExit.
        /// </summary>
        private List<RoomExit> exitList = new List<RoomExit>();
        private List<ITask> taskList = new List<ITask>();

        /// <summary>
        /// Falls back to Basement while no map exists.
        /// </summary>
        public LevelCategory LevelType => Map != null ? Map.levelType : LevelCategory.Basement;

        /// <summary>
        /// Rescans the A* graph for the new scene's layout before the room setup coroutine starts.
        /// The scene arguments are not used.
        /// </summary>
        private void InitRoom(Scene arg0, LoadSceneMode arg1)
        {
            if(AstarPath.active!=null)
                AstarPath.active.Scan();
            GlobalFunction.StartCoroutine(InitRoomCoroutine());
        }

        /// <summary>
        /// Picks the entry exit in priority order. First comes an exit whose in-direction matches
        /// the opposite of LastExitLocation, then the first exit whose location matches any connect
        /// direction of the current room, then the first active exit. It does nothing when there
        /// are no exits or the game is over.
        /// </summary>
        public void PlayerEnterRoom()
        {
            if (exitList.Count == 0 || GameManager.GetManager<LogicManager>().IsGameOver())
            {
                return;
            }


            int index = -1;
            for (int i = 0; i < exitList.Count; i++)
            {
                if (RoomExit.GetInDirection(exitList[i].exitLocation) == RoomExit.GetContraryInDirection(LastExitLocation))
                {
                    index = i;
                    break;
                }
            }
            if (CurrentRoom!=null)
            {
                foreach (var dir in CurrentRoom.connectDirs)
                {
                    if (index != -1)
                        break;
                    RoomExit.Location location = RoomExit.GetLocationByDirection(dir);
                    for (int i = 0; i < exitList.Count; i++)
                    {
                        if (exitList[i].exitLocation == location)
                        {
                            index = i;
                            break;
                        }
                    }
                }
            }


            if (index == -1)
            {
                for (int i = 0; i < exitList.Count; i++)
                {
                    if (exitList[i].isActiveAndEnabled)
                    {
                        index = i;
                        break;
                    }
                }
            }

            // The snapshot lets the completion callback show the triggers of exactly these exits
            // again, even if exitList changes during the cutscene. The null checks cover exits
            // destroyed in the meantime.
            RoomExit[] copy = exitList.ToArray();
            foreach(RoomExit e in copy)
            {
                if (e != null)
                    e.HideTrigger(true);
            }

            // A scene object tagged PlayerEnter replaces the default walk-in with its own guide
            // coroutine.
            GameObject playerEnterGo = GameObject.FindGameObjectWithTag("PlayerEnter");
            IEnumerator coroutine = GuidePlayerCoroutine(exitList[index]);

            if (playerEnterGo != null)
            {
                coroutine = playerEnterGo.GetComponent<PlayerEnterBase>().GuidePlayerCoroutine(exitList[index]);
            }

            // Exit triggers stay hidden while the guide task runs and are shown again in its
            // completion callback.
            CutsceneManager.Instance.AddTask(coroutine,()=> 
            {
                foreach (RoomExit e in copy)
                {
                    if(e!=null)
                        e.HideTrigger(false);
                }
            });
        }

        /// <summary>
        /// Pauses any object tagged BOSS, then moves each player over 0.7 seconds from the exit's
        /// position to TowardPos plus a random offset of length 0.5 in the XY plane. For example,
        /// an angle of 90 gives an offset of (0, 0.5, 0).
        /// </summary>
        private IEnumerator GuidePlayerCoroutine(RoomExit exit)
        {
            GameObject bossGo = GameObject.FindWithTag("BOSS");
            BossObject boss = null;
            if(bossGo!=null)
            {
                boss = bossGo.GetComponent<BossObject>();
                boss.Pause();
            }

            ClientManager.Instance.RpcInitRoomInvoke();
            float time = 0.7f;
            List<SCPlayer> players = GameManager.GetManager<LogicManager>().GetPlayers();
            foreach (var player in players)
            {
                PlayerObject p = player.creature;

                var start = exit.transform.position;
                var outOffset= UnityEngine.Random.Range(0f, 360f);
                var randomOffset = Quaternion.Euler(0, 0, outOffset) * Vector3.right * 0.5f;
                var end =  exit.TowardPos + randomOffset;


                // A dead player's body moves to the midpoint of the path and stays there, because
                // start and end are the same point. Its ghost runs the full path instead.
                if (!p.isAlive)
                {
                    var ghostPos = (start + end) / 2;
                    ClientManager.Instance.RpcDOMove(p.gameObject, ghostPos ,ghostPos , time);
                    if (p.playerGhost != null)
                    {
                        ClientManager.Instance.RpcDOMove(p.playerGhost.gameObject, start, end, time);
                        p.playerGhost.GetComponent<CreatureObject>().PlayAnimation(0, "run",true,false,false);
                    }
                }
                else
                {
                    // A living player loses its trail and becomes unhurtable under the key
                    // "GuidePlayer", and is placed at the start before the move RPC. The same key
                    // is released after the wait.
                    p.SetTrail(false);
                    p.SetCanNotBeHurt("GuidePlayer");
                    p.transform.position = start;
                    p.TransmitInvoke();
                    ClientManager.Instance.RpcDOMove(p.gameObject, start, end, time);
                    p.UpdateBatchQueue();
                    p.PlayAnimation(0, "run",true,false,false);
                }

                // Pets are snapped to the exit position, since their move starts and ends at the
                // same point.
                foreach(var pet in p.petList)
                {
                    pet.SetTrail(false);
                    ClientManager.Instance.RpcDOMove(pet.gameObject, start, start, time);
                }
            }
            // Waits exactly as long as the moves take, so the restore step runs once everyone has
            // arrived.
            yield return new WaitForSeconds(time);

            foreach (var player in players)
            {
                PlayerObject p = player.creature;
                if (!p.isAlive)
                {
                    if (p.playerGhost != null)
                    {
                        p.playerGhost.GetComponent<CreatureObject>().PlayAnimation(0, "idle", true, false, false);
                    }
                }
                else
                {
                    p.SetTrail(true);
                    p.SetCanBeHurt("GuidePlayer");
                    p.PlayAnimation(0, "idle", true, false, false);
                }

                foreach (var pet in p.petList)
                {
                    pet.SetTrail(true);
                }
            }


            // Once players settle, the camera focuses on the boss on every peer. The boss
            // activates only after the duration returned by FocusBoss.
            if (boss != null)
            {
                float focusTime = CameraController.Main.FocusBoss(boss);
                ClientManager.Instance.RpcFocusBoss(boss.gameObject);
                yield return new WaitForSeconds(focusTime);
                boss.Active();
            }
        }

        /// <summary>
        /// Needs a non-null CurrentRoom whenever the event has subscribers.
        /// </summary>
        public void InitRoomInvoke()
        {
            if (OnInitRoom != null)
                OnInitRoom(CurrentRoom.type);
        }


        public void AddRoomExit(RoomExit exit)
        {
            exitList.Add(exit);
        }

        public void RemoveRoomExit(RoomExit exit)
        {
            exitList.Remove(exit);
        }

        /// <summary>
        /// Returns a copy, so callers can change exitList while iterating the result.
        /// </summary>
        public RoomExit[] GetRoomExits()
        {
            return exitList.ToArray();
        }

        /// <summary>
        /// Only the first task locks the room. The list accepts duplicates, so a task registered
        /// twice must also be unregistered twice before the room unlocks.
        /// </summary>
        public void RegisterTask(ITask task)
        {
            taskList.Add(task);
            if (taskList.Count == 1)
            {
                LockRoom();
            }
        }

        public bool ContainTask(ITask task)
        {
            return taskList.Contains(task);
        }

        /// <summary>
        /// Unlocks only when a removal actually happened and the list became empty. An unknown task
        /// returns false and changes nothing.
        /// </summary>
        public bool UnregisterTask(ITask task)
        {
            bool isRemoved=taskList.Remove(task);
            if (isRemoved&&taskList.Count==0)
            {
                UnlockRoom();
            }
            return isRemoved;
        }

        /// <summary>
        /// Closes every current exit, then announces the lock through the event dispatcher.
        /// </summary>
        private void LockRoom()
        {
            for (int i = 0; i < exitList.Count; i++)
            {
                exitList[i].Close();
            }
            EventDispatcher.Instance.Raise(new LockRoomEvent());
        }

        private void UnlockRoom()
        {
            for (int i = 0; i < exitList.Count; i++)
            {
                exitList[i].Open();
            }
            EventDispatcher.Instance.Raise(new UnlockRoomEvent());
        }

        /// <summary>
        /// Skipped while loading. It clears shop flags and game modes, builds the new map, then
        /// loads the scene of the origin node. OnLevelLoaded runs in the load callback with the new
        /// LevelType, and loot is cleared right after the load starts.
        /// </summary>
        private void LoadLevel(LevelCategory levelType)
        {
            if (SceneStorageManager.SharedInstance.IsLoading)
                return;
            LastExitLocation = RoomExit.Location.Right;
            ResetLevel();
            GenerateMap(levelType);
            SceneStorageManager.SharedInstance.LoadScene(Map.nodes[Vector3Int.zero], 
                ()=>{ OnLevelLoaded?.Invoke (LevelType); });
            GameManager.GetManager<LootManager>().ClearLootObject();
        }

        /// <summary>
        /// Same sequence as LoadLevel, but the caller's callback replaces OnLevelLoaded and the
        /// player enters as if from Top.
        /// </summary>
        public void LoadBossRush(Action callback)
        {
            if (SceneStorageManager.SharedInstance.IsLoading)
                return;
            LastExitLocation = RoomExit.Location.Top;
            ResetLevel();
            GenerateBossRushMap();
            SceneStorageManager.SharedInstance.LoadScene(Map.nodes[Vector3Int.zero],callback);
            GameManager.GetManager<LootManager>().ClearLootObject();
        }

        public bool IsEliminatingEnemy()
        {
            if (CurrentRoom == null)
                return false;
            return CurrentRoom.type == RoomCategory.EliminateEnemy;
        }

        /// <summary>
        /// Does not call ResetLevel, so game modes and shop flags carry over. LevelType is read
        /// from the old map before GenerateBridgeMap replaces it.
        /// </summary>
        private void LoadBridgeRoom()
        {
            if (SceneStorageManager.SharedInstance.IsLoading)
                return;
            LastExitLocation = RoomExit.Location.Right;
            GenerateBridgeMap(LevelType);
            SceneStorageManager.SharedInstance.LoadScene(Map.nodes[Vector3Int.zero],null);
            GameManager.GetManager<LootManager>().ClearLootObject();
            GameManager.GetManager<DataManager>().WaitSave();
        }

        /// <summary>
        /// Like the bridge load, but without a level type and without WaitSave.
        /// </summary>
        private void LoadEndRoom()
        {
            if (SceneStorageManager.SharedInstance.IsLoading)
                return;
            LastExitLocation = RoomExit.Location.Top;
            GenerateEndMap();
            SceneStorageManager.SharedInstance.LoadScene(Map.nodes[Vector3Int.zero],null);
            GameManager.GetManager<LootManager>().ClearLootObject();
        }

        /// <summary>
        /// Order matters. The corridor and the room being left are marked loaded, and the current
        /// scene is saved under its scene name plus its position's ToString, e.g. "A(1, 0, 0)".
        /// CurrentRoom switches before LoadScene, so the InitRoom run after the scene load already
        /// sees the new room. A current room is required.
        /// </summary>
        public void LoadRoom(RoomNode node ,RoomExit.Location location)
        {
            if (SceneStorageManager.SharedInstance.IsLoading)
                return;

            LastExitLocation =location;

            var room=Map.GetCorridor(CurrentRoom, node);
            if(room!=null)
            {
                room.HadLoad = true;
                ClientManager.Instance.RpcSetLoadCorridor(room.pos);
            }

            SceneStorageManager.SharedInstance.SaveCurrentScene(CurrentRoom.sceneName+ CurrentRoom.pos.ToString());
            CurrentRoom.HadLoad = true;
            ClientManager.Instance.RpcSetLoad(CurrentRoom.pos);
            Map.ExplorePos(node);
            ClientManager.Instance.RpcExplorePos(node.pos);
            CurrentRoom = node;
            SceneStorageManager.SharedInstance.LoadScene(node,()=> 
            {
                UpdateMap();
            });
        }

        /// <summary>
        /// Returns the last matching node in the dictionary's enumeration order, or null when there
        /// is no map or no match. The chosen room is loaded with Location.None as the exit
        /// location.
        /// </summary>
        public RoomNode LoadRoom(RoomCategory catergory)
        {
            if(Map==null)
            {
                Debug.LogWarning("没有地图");
                return null;
            }
            RoomNode room = null;
            foreach(var node in Map.nodes)
            {
                if (node.Value.type == catergory)
                {
                    room = node.Value;
                }
            }
            if(room!=null)
            {
                LoadRoom(room, RoomExit.Location.None);
                return room;
            }
            return null;
        }

        /// <summary>
        /// The node at the origin becomes the start room. Only the first MonumentTime node found is
        /// marked explored, synced and given a timer task, because the loop breaks there. The
        /// repaint comes last so its event carries the new task.
        /// </summary>
        public void GenerateMap(LevelCategory levelType)
        {
            Map = RandomMapGenerator.Generate(levelType);
            CurrentRoom = Map.nodes[Vector3Int.zero];

            MonumentTimeTask = null;
            foreach (var node in Map.nodes.Values)
            {
                if(node.type==RoomCategory.MonumentTime)
                {
                    node.HadExplored = true;
                    ClientManager.Instance.RpcSetExplore(node.pos);
                    RegisterMonumentTimeTask();
                    break;
                }
            }

            RepaintMap();
        }

        public void GenerateBossRushMap()
        {
            MonumentTimeTask = null;
            Map = RandomMapGenerator.GenerateBossRushMap();
            CurrentRoom = Map.nodes[Vector3Int.zero];
            RepaintMap();
        }

        /// <summary>
        /// Fires OnLevelLoaded itself, since no scene load callback follows.
        /// </summary>
        public void GenerateBasementMap()
        {
            MonumentTimeTask = null;
            Map = RandomMapGenerator.GenerateBasementMap();
            CurrentRoom = Map.nodes[Vector3Int.zero];
            RepaintMap();
            OnLevelLoaded?.Invoke(LevelCategory.Basement);
        }

        public void GenerateBridgeMap(LevelCategory levelType)
        {
            MonumentTimeTask = null;
            Map = RandomMapGenerator.GenerateBridgeMap(levelType);
            CurrentRoom = Map.nodes[Vector3Int.zero];
            RepaintMap();
        }

        public void GenerateEndMap()
        {
            MonumentTimeTask = null;
            Map = RandomMapGenerator.GenerateEndMap();
            CurrentRoom = Map.nodes[Vector3Int.zero];
            RepaintMap();
        }

        /// <summary>
        /// Clears exploration, then marks only the current room explored again, both locally and on
        /// clients, before redrawing.
        /// </summary>
        public void ResetCurrentLevel()
        {
            GameManager.GetManager<LootManager>().ClearLootObject();
            Map.ResetExploreStatus();
            Map.ExplorePos(CurrentRoom);
            ClientManager.Instance.RpcResetExploreStatus();
            ClientManager.Instance.RpcExplorePos(CurrentRoom.pos);
            UpdateMap();
        }

        /// <summary>
        /// Sets the static explored flag on LevelMap, so it applies to every map until
        /// OnGamePrepair clears it.
        /// </summary>
        public void ShowAllMap()
        {
            LevelMap.HadExplored = true;
            ClientManager.Instance.RpcShowAllMap();
            UpdateMap();
        }

        public void LostCurrentMap()
        {
            Map.IsLock = true;
            ClientManager.Instance.RpcLostCurrentMap();
            UpdateMap();
        }

        /// <summary>
        /// Every peer raises the repaint event locally. On the server, clients are also told to
        /// raise it, and an UpdateMap follows.
        /// </summary>
        public void RepaintMap()
        {
            EventDispatcher.Instance.Raise(new MapRepaintEvent(Map,MonumentTimeTask));

            if (NetworkServer.active)
            {
                ClientManager.Instance.RpcRaiseRepaintEvent();
                UpdateMap();
            }
        }

        public void UpdateMap()
        {
            EventDispatcher.Instance.Raise(new MapUpdateEvent(Map , CurrentRoom));

            if (NetworkServer.active)
            {
                ClientManager.Instance.RpcRaiseUpdateEvent();
            }
        }

        /// <summary>
        /// The server sends the mode to clients as Base64 before adding it. The loop then loads
        /// every mode not yet loaded, which also covers modes added by Deserialize.
        /// </summary>
        public void AddGameMode(GameMode gamemode)
        {
            if (NetworkServer.active)
            {
                ClientManager.Instance.RpcAddGameMode(gamemode.Serialize().SaveToBinaryBase64());
            }

            gamemodes.Add(gamemode);
            foreach (var gm in gamemodes)
            {
                if (!gm.isLoad)
                    gm.Load();
            }
        }

        /// <summary>
        /// Unloads only modes that report themselves loaded, then empties the list.
        /// </summary>
        private void ResetGameMode()
        {
            foreach (var gm in gamemodes)
            {
                if (gm.isLoad)
                    gm.Unload();
            }
            gamemodes.Clear();
        }

        public void ResetLevel()
        {
            if(NetworkServer.active)
                ClientManager.Instance.RpcResetLevel();

            IsShopFree = false;
            IsWeaponIncreaseDiscount = false;
            ResetGameMode();
        }

        /// <summary>
        /// Starts a run with the five levels in fixed order and clears the static explored flag.
        /// </summary>
        private void OnGamePrepair(GamePrepairEvent e)
        {
            ResetLevel();

            LevelMap.HadExplored = false;

            levelTypeList = new List<LevelCategory>()
            {
                LevelCategory.Forest,
                LevelCategory.Desert,
                LevelCategory.SnowWorld,
                LevelCategory.Mushroom,
                LevelCategory.Final
            };
        }

        /// <summary>
        /// Runs only on the server. Assigning null through the setters sends the clear-map and
        /// clear-room syncs to clients.
        /// </summary>
        private void OnGameEnd(GameEndEvent e)
        {
            if (!NetworkServer.active)
            {
                return;
            }

            ResetLevel();
            Map = null;
            CurrentRoom = null;
            cageTasks.Clear();
        }
        /// <summary>
        /// A pending reset is applied and cleared by the next InitRoomCoroutine run on the server.
        /// </summary>
        private bool isWaitResetGame = false;
        public void WaitResetGame()
        {
            isWaitResetGame = true;
        }

        public void RegisterMonumentTimeTask()
        {
            MonumentTimeTask = new MonumentTimeTask(Map);
        }

        public MonumentTimeTask GetMonumentTimeTask()
        {
            return MonumentTimeTask;
        }

        /// <summary>
        /// A null map is saved as an empty object, and CurrentRoomPos is written only when a
        /// current room exists, stored as a Vector3. Enums are stored as ints, and levelTypeList is
        /// read directly.
        /// </summary>
        public JSONNode Serialize()
        {
            JSONObject json = new JSONObject();
            JSONArray gamemodeArr = new JSONArray();
            foreach (var gm in gamemodes)
            {
                gamemodeArr.Add(gm.Serialize());
            }
            json["GameModes"] = gamemodeArr;
            json["IsShopFree"] = IsShopFree;
            json["IsWeaponIncreaseDiscount"] = IsWeaponIncreaseDiscount;

            if(Map==null)
                Debug.LogWarning("地图为空");

            json["LevelMap"] = Map == null ? new JSONObject() : Map.Serialize();
            if (currentRoom != null)
                json["CurrentRoomPos"] = (Vector3)currentRoom.pos;

            json["MonumentTimeTask"] = MonumentTimeTask == null ? new JSONObject() : MonumentTimeTask.Serialize();
            JSONArray levelTypeArr = new JSONArray();
            foreach(var levelType in levelTypeList)
            {
                levelTypeArr.Add((int)levelType);
            }
            json["LevelTypes"] = levelTypeArr;
            json["LastExitLocation"] = (int)LastExitLocation;

            JSONArray taskArr = new JSONArray();
            foreach (var task in cageTasks)
            {
                taskArr.Add((int)task);
            }
            json["CageTasks"] = taskArr;

            return json;
        }

        /// <summary>
        /// Builds a detached manager. currentRoom is set through the field, but Map and
        /// MonumentTimeTask go through their setters, so an active server syncs them even for this
        /// instance.
        /// </summary>
        public static LevelManager Deserialize(JSONNode json)
        {
            LevelManager manager = new LevelManager();
            foreach (var gameModeJson in json["GameModes"])
            {
                manager.gamemodes.Add(GameMode.Deserialize(gameModeJson.Value));
            }
            manager.IsShopFree = json["IsShopFree"];
            manager.IsWeaponIncreaseDiscount = json["IsWeaponIncreaseDiscount"];
            manager.Map = LevelMap.Deserialize(json["LevelMap"]);
            // The saved Vector3 is read back as a Vector3Int to find the node in the restored map.
            manager.currentRoom = manager.Map.nodes[json["CurrentRoomPos"].ReadVector3Int()];

            manager.MonumentTimeTask = MonumentTimeTask.Deserialize(json["MonumentTimeTask"]);

            List<LevelCategory> levelTypes = new List<LevelCategory>();
            foreach(var levelTypeJson in json["LevelTypes"])
            {
                levelTypes.Add((LevelCategory)levelTypeJson.Value.AsInt);
            }
            manager.levelTypeList = levelTypes;
            manager.LastExitLocation = (RoomExit.Location)json["LastExitLocation"].AsInt;

            foreach(var taskJson in json["CageTasks"])
            {
                manager.cageTasks.Add((TrapCage.Task)taskJson.Value.AsInt);
            }

            return manager;
        }

        /// <summary>
        /// Game modes are added through AddGameMode, so they are synced and loaded. RepaintMap and
        /// OnLevelLoaded fire before levelTypeList, LastExitLocation and cageTasks are copied, so
        /// handlers still see the old values of those three. cageTasks takes over the source
        /// manager's list object.
        /// </summary>
        public void LoadData(LevelManager manager)
        {
            for (int i = 0; i < manager.gamemodes.Count; i++)
            {
                AddGameMode(manager.gamemodes[i]);
            }
            IsShopFree = manager.IsShopFree;
            IsWeaponIncreaseDiscount = manager.IsWeaponIncreaseDiscount;
            Map = manager.Map;
            currentRoom = manager.currentRoom;
            MonumentTimeTask = manager.MonumentTimeTask;
            RepaintMap();
            OnLevelLoaded?.Invoke(LevelType);

            levelTypeList = manager.levelTypeList;
            LastExitLocation = manager.LastExitLocation;
            cageTasks = manager.cageTasks;
        }

        /// <summary>
        /// Starts a game through LogicManager only if none has started yet.
        /// </summary>
        public void TryStartGame()
        {
            var manager = GameManager.GetManager<LogicManager>();
            if(!manager.IsGameStart())
            {
                manager.StartGame(false);
            }
        }

        /// <summary>
        /// Each Jump method leaves in levelTypeList only the levels after the target. For example,
        /// JumpDesertLevel leaves SnowWorld, Mushroom and Final.
        /// </summary>
        public void JumpForestLevel()
        {
            TryStartGame();
            levelTypeList = new List<LevelCategory>()
            {
                LevelCategory.Desert,
                LevelCategory.SnowWorld,
                LevelCategory.Mushroom,
                LevelCategory.Final
            };
            LoadLevel(LevelCategory.Forest);
        }

        public void JumpDesertLevel()
        {
            TryStartGame();
            levelTypeList = new List<LevelCategory>()
            {
                LevelCategory.SnowWorld,
                LevelCategory.Mushroom,
                LevelCategory.Final
            };
            LoadLevel(LevelCategory.Desert);
        }

        public void JumpSnowWorldLevel()
        {
            TryStartGame();
            levelTypeList = new List<LevelCategory>()
            {
                LevelCategory.Mushroom,
                LevelCategory.Final
            };
            LoadLevel(LevelCategory.SnowWorld);
        }

        public void JumpMushroomLevel()
        {
            TryStartGame();
            levelTypeList = new List<LevelCategory>()
            {
                LevelCategory.Final
            };
            LoadLevel(LevelCategory.Mushroom);
        }

        /// <summary>
        /// The empty list makes the final level's boss exit load the end room.
        /// </summary>
        public void JumpFinalLevel()
        {
            TryStartGame();
            levelTypeList = new List<LevelCategory>();
            LoadLevel(LevelCategory.Final);
        }
    }
}
