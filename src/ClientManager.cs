/*
 * Relays game state between the host and remote clients over Mirror, with one instance on each
 * player object. On the host's own local player, Start subscribes to game-flow and room events.
 * Each handler forwards its event as a ClientRpc, and the RPC re-raises it or calls the matching
 * manager on every client except the host, which already handled it. Methods without a network
 * attribute are server-side entry points that apply a change and broadcast it; Command methods
 * carry client requests to the server; TargetRpc methods reach the one connection LogicManager
 * returns for a player. Maps, tasks, game modes and buffs travel as SimpleJSON saved to binary
 * Base64 strings.
 */
using DG.Tweening;
using Mirror;
using NorbeVex;
using System.Collections;
using Spine.Unity;
using UnityEngine;

/// <summary>
/// Every peer holds one copy per connected player. A ClientRpc runs on all clients, the host's
/// client included, so the NetworkServer.active guards below decide whether the host also executes
/// a call.
/// </summary>
public class ClientManager : NetworkBehaviour
{
    /// <summary>
    /// RpcAddBossCameraTarget reads this through Instance, so only the local player's value matters
    /// there; nothing in this class assigns it.
    /// </summary>
    public PlayerObject player;
    public Character character;

    /// <summary>
    /// On each peer this points at the ClientManager of that peer's local player, and it stays null
    /// until that object has started.
    /// </summary>
    public static ClientManager Instance { get; private set; }
    private void Start()
    {
        if (isLocalPlayer) Instance = this;
        DontDestroyOnLoad(gameObject);
        // Only the host's local copy subscribes, so each dispatcher event is relayed once. Remote
        // clients never subscribe, so the events they re-raise are not sent back out.
        if (!NetworkServer.active || !isLocalPlayer) return;

        EventDispatcher.Instance.AddListener<GamePrepairEvent>(OnGamePrepair);
        EventDispatcher.Instance.AddListener<GameStartEvent>(OnGameStart);
        EventDispatcher.Instance.AddListener<GameEndEvent>(OnGameEnd);
        EventDispatcher.Instance.AddListener<GameOverEvent>(OnGameOver);
        EventDispatcher.Instance.AddListener<GameFinishEvent>(OnGameFinish);
        EventDispatcher.Instance.AddListener<CreatureDeadBeforeEvent>(OnCreatureDeadBefore);

        EventDispatcher.Instance.AddListener<LockRoomEvent>(OnLockRoom);
        EventDispatcher.Instance.AddListener<UnlockRoomEvent>(OnUnlockRoom);
        EventDispatcher.Instance.AddListener<UnlockItemEvent>(OnUnlockItem);
    }
    /// <summary>
    /// Removes the listeners Start adds, so a destroyed host player stops relaying events.
    /// </summary>
    private void OnDestroy()
    {
        EventDispatcher.Instance.RemoveListener<GamePrepairEvent>(OnGamePrepair);
        EventDispatcher.Instance.RemoveListener<GameStartEvent>(OnGameStart);
        EventDispatcher.Instance.RemoveListener<GameEndEvent>(OnGameEnd);
        EventDispatcher.Instance.RemoveListener<GameOverEvent>(OnGameOver);
        EventDispatcher.Instance.RemoveListener<GameFinishEvent>(OnGameFinish);
        EventDispatcher.Instance.RemoveListener<CreatureDeadBeforeEvent>(OnCreatureDeadBefore);

        EventDispatcher.Instance.RemoveListener<LockRoomEvent>(OnLockRoom);
        EventDispatcher.Instance.RemoveListener<UnlockRoomEvent>(OnUnlockRoom);
        EventDispatcher.Instance.RemoveListener<UnlockItemEvent>(OnUnlockItem);
    }

    #region 游戏管理

    /// <summary>
    /// The guard keeps a client-side raise from trying to send a ClientRpc; only the server relays.
    /// </summary>
    private void OnGamePrepair(GamePrepairEvent e)
    {
        if (!NetworkServer.active) return;
        RpcGamePrepair();
    }
    [ClientRpc]
    private void RpcGamePrepair()
    {
        // The host already ran the event locally. Remote clients call PrepairGame directly rather
        // than raising the event again.
        if (NetworkServer.active) return;
        GameManager.GetManager<LogicManager>().PrepairGame();
    }

    private void OnGameStart(GameStartEvent e)
    {
        if (!NetworkServer.active) return;
        RpcGameStart();
    }
    [ClientRpc]
    private void RpcGameStart()
    {
        // Remote clients re-raise for their own listeners; their ClientManagers never subscribed,
        // so the raise does not bounce back.
        if (NetworkServer.active) return;
        EventDispatcher.Instance.Raise(new GameStartEvent());
    }

    /// <summary>
    /// Same relay pattern as game start, carrying no data.
    /// </summary>
    private void OnGameOver(GameOverEvent e)
    {
        if (!NetworkServer.active) return;
        RpcGameOverEvent();
    }
    [ClientRpc]
    private void RpcGameOverEvent()
    {
        if (NetworkServer.active) return;
        EventDispatcher.Instance.Raise(new GameOverEvent());
    }

    /// <summary>
    /// An RPC sends parameters, not the event object, so the fields are unpacked here and the
    /// client rebuilds an equal GameFinishEvent from them.
    /// </summary>
    private void OnGameFinish(GameFinishEvent e)
    {
        if (!NetworkServer.active) return;
        RpcGameFinishEvent(e.isBossRush, e.hardModeDegree, e.characters, e.teamSize);
    }
    [ClientRpc]
    private void RpcGameFinishEvent(bool isBossRush, int hardModeDegree, Character[] characters, int teamSize)
    {
        if (NetworkServer.active) return;
        EventDispatcher.Instance.Raise(new GameFinishEvent(isBossRush, hardModeDegree, characters, teamSize));
    }

    private void OnCreatureDeadBefore(CreatureDeadBeforeEvent e)
    {
        if (!NetworkServer.active) return;
        // The creature travels as its GameObject, which Mirror resolves on each client through its
        // network identity.
        RpcCreatureDeadBefore(e.creature.gameObject, e.isKilled);
    }
    [ClientRpc]
    private void RpcCreatureDeadBefore(GameObject creatureGO, bool isKilled)
    {
        if (NetworkServer.active) return;
        // A client that cannot resolve the object receives null and skips the raise.
        if (creatureGO == null) return;
        EventDispatcher.Instance.Raise(new CreatureDeadBeforeEvent(creatureGO.GetComponent<CreatureObject>(), isKilled));
    }

    private void OnGameEnd(GameEndEvent e)
    {
        if (!NetworkServer.active) return;
        RpcGameEnd();
    }
    [ClientRpc]
    private void RpcGameEnd()
    {
        // Remote clients end the game through LogicManager rather than re-raising GameEndEvent.
        if (NetworkServer.active) return;
        GameManager.GetManager<LogicManager>().GameEnd();
    }

    /// <summary>
    /// The room lock, unlock and item-unlock relays below carry no data; clients raise fresh, empty
    /// events.
    /// </summary>
    private void OnLockRoom(LockRoomEvent e)
    {
        if (!NetworkServer.active) return;
        RpcOnLockRoom();
    }
    [ClientRpc]
    private void RpcOnLockRoom()
    {
        if (NetworkServer.active) return;
        EventDispatcher.Instance.Raise(new LockRoomEvent());
    }

    private void OnUnlockRoom(UnlockRoomEvent e)
    {
        if (!NetworkServer.active) return;
        RpcOnUnlockRoom();
    }
    [ClientRpc]
    private void RpcOnUnlockRoom()
    {
        if (NetworkServer.active) return;
        EventDispatcher.Instance.Raise(new UnlockRoomEvent());
    }

    private void OnUnlockItem(UnlockItemEvent e)
    {
        if (!NetworkServer.active) return;
        RpcOnUnlockItem();
    }
    [ClientRpc]
    private void RpcOnUnlockItem()
    {
        if (NetworkServer.active) return;
        EventDispatcher.Instance.Raise(new UnlockItemEvent());
    }
    #endregion


    #region GameObject修改
    /// <summary>
    /// Runs on every peer, host included, so the object survives scene loads everywhere.
    /// </summary>
    [ClientRpc]
    public void RpcDontDestroyOnLoad(GameObject go)
    {
        if (go == null) { Debug.LogWarning($"GameObject丢失:{go}"); return; }
        DontDestroyOnLoad(go);
    }

    [ClientRpc]
    public void RpcSetActive(GameObject go, bool active)
    {
        go.SetActive(active);
    }

    /// <summary>
    /// Same as RpcSetActive, but the host skips it.
    /// </summary>
    [ClientRpc]
    public void RpcSetActiveOnlyClient(GameObject go, bool active)
    {
        if (NetworkServer.active) return;
        go.SetActive(active);
    }

    /// <summary>
    /// Moves the object on every peer, host included.
    /// </summary>
    [ClientRpc]
    public void RpcSetPosition(GameObject go, Vector3 position)
    {
        go.transform.position = position;
    }
    /// <summary>
    /// Only the client behind connection moves the object; other peers keep their position.
    /// </summary>
    [TargetRpc]
    public void TargetSetPosition(NetworkConnection connection, GameObject go, Vector3 position)
    {
        go.transform.position = position;
    }
    /// <summary>
    /// Server-side shortcut that uses the identity rotation. It is not itself an RPC; it invokes
    /// the three-argument ClientRpc.
    /// </summary>
    public void RpcSpawnWithTransform(string name, Vector3 pos) => RpcSpawnWithTransform(name, pos, Quaternion.identity);
    /// <summary>
    /// Each peer, host included, takes an instance named name from its own PoolManager and places
    /// it.
    /// </summary>
    [ClientRpc]
    public void RpcSpawnWithTransform(string name, Vector3 pos, Quaternion rot)
    {
        var go = PoolManager.SharedInstance.GetEntity(name);
        go.transform.position = pos;
        go.transform.rotation = rot;
    }
    /// <summary>
    /// Like RpcSpawnWithTransform, but sets the local scale and leaves the rotation as the pool
    /// returns it.
    /// </summary>
    [ClientRpc]
    public void RpcSpawnWithPosAndScale(string name, Vector3 pos, Vector3 localScale)
    {
        var go = PoolManager.SharedInstance.GetEntity(name);
        go.transform.position = pos;
        go.transform.localScale = localScale;
    }
    [ClientRpc]
    public void RpcSpawn(string name)
    {
        var go = PoolManager.SharedInstance.GetEntity(name);
    }
    #endregion


    #region 音效
    /// <summary>
    /// Plays on every peer, host included. RpcPlay3DSound passes the position to the same call.
    /// </summary>
    [ClientRpc]
    public void RpcPlaySound(string key)
    {
        SFXManager.SharedInstance.PlayGlobalSound(key);
    }

    [ClientRpc]
    public void RpcPlay3DSound(string key, Vector3 pos)
    {
        SFXManager.SharedInstance.PlayGlobalSound(key, pos);
    }
    
    /// <summary>
    /// A value of -1 for either distance leaves that LaserLine setting untouched. For example,
    /// maxDistance 8 and fixedDistance -1 calls only SetMaxDistance(8). Any other value needs a
    /// LaserLine component on the pooled object.
    /// </summary>
    [ClientRpc]
    public void RpcSpawnWarning(string key, Vector3 pos, Quaternion rot, float maxDistance, float fixedDistance)
    {
        var go = PoolManager.SharedInstance.GetEntity(key);
        go.transform.position = pos;
        go.transform.rotation = rot;
        if (maxDistance != -1f)
        {
            go.GetComponent<LaserLine>().SetMaxDistance(maxDistance);
        }
        if (fixedDistance != -1f)
        {
            go.GetComponent<LaserLine>().SetFixedDistance(fixedDistance);
        }
    }
    #endregion


    #region Player
    
    /// <summary>
    /// Runs SCPlayer.SetupPlayer only on the client behind connection, with the UI and controller
    /// slots the caller chose.
    /// </summary>
    [TargetRpc]
    public void TargetSetupPlayer(NetworkConnection connection, GameObject playerGO, Character character, int uiIndex, int controllerIndex)
    {
        SCPlayer.SetupPlayer(playerGO, character, uiIndex, controllerIndex);
    }
    
    /// <summary>
    /// Remote clients only: the camera focuses the BossObject component on go.
    /// </summary>
    [ClientRpc]
    public void RpcFocusBoss(GameObject go)
    {
        if (NetworkServer.active) return;
        if (go == null) return;

        CameraController.Main.FocusBoss(go.GetComponent<BossObject>());
    }
    #endregion


    #region 骨骼动画
    /// <summary>
    /// Server-side: clears one track and resets the bones locally, then mirrors the change. The RPC
    /// skips the host, which has already done it.
    /// </summary>
    public void ClearTrack(SkeletonAnimation spine, int track)
    {
        spine.state.ClearTrack(track);
        spine.skeleton.SetBonesToSetupPose();
        RpcClearTrack(spine.gameObject, track);
    }
    [ClientRpc]
    private void RpcClearTrack(GameObject go, int track)
    {
        if (NetworkServer.active) return;
        if (go == null) return;
        var skeleton = go.GetComponent<SkeletonAnimation>();
        if (skeleton == null) return;
        skeleton.state.ClearTrack(track);
        skeleton.skeleton.SetBonesToSetupPose();
    }

    /// <summary>
    /// Same order as ClearTrack, but every track is cleared.
    /// </summary>
    public void ClearTracks(SkeletonAnimation spine)
    {
        spine.state.ClearTracks();
        spine.skeleton.SetToSetupPose();
        RpcClearTracks(spine.gameObject);
    }
    [ClientRpc]
    private void RpcClearTracks(GameObject go)
    {
        if (NetworkServer.active) return;
        if (go == null) return;
        var skeleton = go.GetComponent<SkeletonAnimation>();
        if (skeleton == null) return;
        skeleton.state.ClearTracks();
        skeleton.skeleton.SetBonesToSetupPose();
    }
    #endregion


    #region SoundMod
    /// <summary>
    /// Runs on every peer; objects without a SoundMod are ignored.
    /// </summary>
    [ClientRpc]
    public void RpcPlaySoundMod(GameObject go)
    {
        var soundMod = go.GetComponent<SoundMod>();
        if (soundMod == null) return;
        soundMod.Play();
    }
    #endregion


    #region LootManager
    /// <summary>
    /// Remote clients register go at grid cell pos; the host is skipped.
    /// </summary>
    [ClientRpc]
    public void RpcAddLootObject(GameObject go, Vector3Int pos)
    {
        if (NetworkServer.active) return;
        GameManager.GetManager<LootManager>().AddLootObject(go, pos);
    }
    #endregion


    #region CreatureObject
    /// <summary>
    /// Force on a player is sent only to the client of that player's connection, where the impulse
    /// is applied. If no connection is found, nothing happens. Any other creature gets the impulse
    /// directly on the calling peer's body2D.
    /// </summary>
    public void AddForce(CreatureObject creature, Vector3 force)
    {
        if (creature is PlayerObject playerObject)
        {
            var connection = GameManager.GetManager<LogicManager>().GetPlayerConnection(creature as PlayerObject);
            if (connection != null)
            {
                TargetAddForce(connection, creature.gameObject, force);
            }
        }
        else
        {
            creature.body2D.AddForce(force, ForceMode2D.Impulse);
        }
    }

    /// <summary>
    /// Applies the impulse on the target client's copy of the creature.
    /// </summary>
    [TargetRpc]
    private void TargetAddForce(NetworkConnection connection, GameObject creatureGO, Vector3 force)
    {
        if (creatureGO == null) return;
        creatureGO.GetComponent<CreatureObject>().body2D.AddForce(force, ForceMode2D.Impulse);
    }
    #endregion


    #region Command
    /// <summary>
    /// Runs on the server for the client that owns this object. Both objects arrive as network
    /// references, and either may resolve to null.
    /// </summary>
    [Command]
    public void CmdChangeCharacterInvoke(GameObject npcGO, GameObject playerGO)
    {
        if (playerGO == null) return;
        var player = playerGO.GetComponent<PlayerObject>();

        if (npcGO == null) return;
        npcGO.GetComponent<NPCCharacter>().ChangeCharacterInvoke(player);
    }

    /// <summary>
    /// Server-side: after the null checks, the BodyIncreaser trains with the player's GameObject.
    /// </summary>
    [Command]
    public void CmdBodyIncreaserTrain(GameObject bodyIncreaser, GameObject playerGO)
    {
        if (playerGO == null) return;
        var player = playerGO.GetComponent<PlayerObject>();

        if (bodyIncreaser == null) return;
        bodyIncreaser.GetComponent<BodyIncreaser>().Train(playerGO);
    }

    /// <summary>
    /// Server-side: sends the player through the BossRushEntrance once both references resolve.
    /// </summary>
    [Command]
    public void CmdBossRushEntranceFly(GameObject bossRushEntranceGo, GameObject playerGO)
    {
        if (playerGO == null) return;

        if (bossRushEntranceGo == null) return;
        bossRushEntranceGo.GetComponent<BossRushEntrance>().Fly(playerGO);
    }

    /// <summary>
    /// Server-side: the SaleItem sells to the player once both references resolve.
    /// </summary>
    [Command]
    public void CmdSellItemSell(GameObject saleItemGo, GameObject playerGO)
    {
        if (saleItemGo == null) return;
        if (playerGO == null) return;
        saleItemGo.GetComponent<SaleItem>().Sell(playerGO);
    }
    #endregion


    #region Accumulate
    /// <summary>
    /// Remote clients show the charge bar for the creature with the given duration, level and
    /// display flag; the host returns early.
    /// </summary>
    [ClientRpc]
    public void RpcAccumulate(GameObject playerGO, float duration, int level, bool isDisplay)
    {
        if (NetworkServer.active) return;
        if (playerGO == null) return;
        
        var creature = playerGO.GetComponent<CreatureObject>();
        GameManager.GetManager<UIManager>().ShowAccumulatorBar(creature, duration, level, isDisplay);
    }
    /// <summary>
    /// Closes that creature's bar on remote clients.
    /// </summary>
    [ClientRpc]
    public void RpcCancelAccumulate(GameObject playerGO)
    {
        if (NetworkServer.active) return;
        if (playerGO == null) return;

        var creature = playerGO.GetComponent<CreatureObject>();
        GameManager.GetManager<UIManager>().EndAccumulatorBar(creature);
    }
    #endregion


    #region Spine
    /// <summary>
    /// Server-side: captures the track index, animation name, loop, time scale and track time of a
    /// track already set, so remote clients can start the same animation at the same point.
    /// </summary>
    public void SetAnimation(SkeletonAnimation spine, Spine.TrackEntry track)
    {
        RpcSetAnimation(spine.gameObject, track.TrackIndex, track.Animation.Name, track.Loop, track.TimeScale, track.TrackTime);
    }
    [ClientRpc]
    private void RpcSetAnimation(GameObject spineGo, int trackId, string aniName, bool isLoop, float timeScale, float time)
    {
        if (NetworkServer.active) return;
        if (spineGo == null) return;
        SpineAnimationHelper.SetTrackAnimation(spineGo.GetComponent<SkeletonAnimation>(),
            trackId, aniName, isLoop, timeScale, time);
    }
    #endregion


    #region NetworkTransform
    /// <summary>
    /// Pairs with RpcEnterRoomEnd. lerpPosition is off on every peer between the two calls and back
    /// on afterwards, and the object must carry a NetworkTransform.
    /// </summary>
    [ClientRpc]
    public void RpcEnterRoomStart(GameObject go)
    {
        if (go == null) return;
        go.GetComponent<NetworkTransform>().lerpPosition = false;
    }
    [ClientRpc]
    public void RpcEnterRoomEnd(GameObject go)
    {
        if (go == null) return;
        go.GetComponent<NetworkTransform>().lerpPosition = true;
    }
    #endregion


    #region BulletMovement
    /// <summary>
    /// Adds a new movement component on every peer; each call adds another component.
    /// </summary>
    [ClientRpc]
    public void RpcAddSineMove(GameObject go)
    {
        if (go == null) return;
        go.AddComponent<BulletMovementSine>();
    }
    [ClientRpc]
    public void RpcAddTrackMove(GameObject go)
    {
        if (go == null) return;
        go.AddComponent<BulletMovementTrack>();
    }
    #endregion


    #region FollowRotate
    /// <summary>
    /// Makes soul follow owner's transform on every peer; if either reference is missing, the call
    /// is skipped.
    /// </summary>
    [ClientRpc]
    public void RpcSetFollowRotate(GameObject soul, GameObject owner)
    {
        if (soul == null) return;
        if (owner == null) return;
        soul.GetComponent<FollowRotate>().SetTarget(owner.transform);
    }
    #endregion


    #region UI
    /// <summary>
    /// Opens the player-select window on every peer, host included.
    /// </summary>
    [ClientRpc]
    public void RpcOpenPlayerSelect()
    {
        GameManager.GetManager<UIManager>().OpenUIWindow(GlobalConstant.KeyUIPlayerSelect);
    }
    #endregion


    #region DOTween
    /// <summary>
    /// Stops any running tweens and snaps to startPos, so every peer starts from the same point.
    /// For example, an object halfway through an older tween jumps to startPos, then moves to
    /// targetPos over duration seconds.
    /// </summary>
    [ClientRpc]
    public void RpcDOMove(GameObject go, Vector3 startPos, Vector3 targetPos, float duration)
    {
        go.transform.DOKill();
        go.transform.position = startPos;
        go.transform.DOMove(targetPos, duration);
    }
    #endregion


    #region Poison
    /// <summary>
    /// Every peer, host included, adds its own BuffPoisonProcess with this damage and duration to
    /// the CreatureObject.
    /// </summary>
    [ClientRpc]
    public void RpcAddPoison(GameObject go, float damage, float duration)
    {
        if (go == null) return;
        go.GetComponent<CreatureObject>().AddBuff(new BuffPoisonProcess(damage, duration));
    }
    #endregion


    #region NetworkPlayer
    /// <summary>
    /// Server-side: finds the player's connection and has that client lower its own
    /// DataManager.Core; with no connection, no core is spent. For example, core 5 on a client
    /// holding 20 leaves 15.
    /// </summary>
    public void CostCore(PlayerObject playerObject, int core)
    {
        var connection = GameManager.GetManager<LogicManager>().GetPlayerConnection(playerObject);
        if (connection != null)
        {
            TargetCostCore(connection, core);
        }
    }

    [TargetRpc]
    private void TargetCostCore(NetworkConnection connection, int core)
    {
        GameManager.GetManager<DataManager>().Core -= core;
    }

    /// <summary>
    /// Sends the player's key, and the owning client upgrades that talent in its DataManager.
    /// </summary>
    public void UpgradeTalent(PlayerObject player)
    {
        var connection = GameManager.GetManager<LogicManager>().GetPlayerConnection(player);
        if (connection != null)
        {
            TargetUpgradeTalent(connection, player.key);
        }
    }

    [TargetRpc]
    private void TargetUpgradeTalent(NetworkConnection connection, string playerKey)
    {
        GameManager.GetManager<DataManager>().UpgradeTalent(playerKey);
    }
    #endregion


    #region DataManager
    /// <summary>
    /// Remote clients convert coins to core; the host is skipped.
    /// </summary>
    [ClientRpc]
    public void RpcCoinToCore()
    {
        if (NetworkServer.active) return;
        GameManager.GetManager<LogicManager>().CoinToCore();
    }

    /// <summary>
    /// Runs on every peer, host included.
    /// </summary>
    [ClientRpc]
    public void RpcWaitSave()
    {
        GameManager.GetManager<DataManager>().WaitSave();
    }

    /// <summary>
    /// On remote clients: converts coins, opens the game-over window, then stops the background
    /// music.
    /// </summary>
    [ClientRpc]
    public void RpcGameOver()
    {
        if (NetworkServer.active) return;
        GameManager.GetManager<LogicManager>().CoinToCore();
        GameManager.GetManager<UIManager>().OpenUIWindow(GlobalConstant.KeyUIGameOver);
        BGMManager.SharedInstance.StopBGM();
    }
    #endregion


    #region LogicManager
    /// <summary>
    /// Runs on the server. The pause window opens only while the game is prepared or started, not
    /// over and not paused. With isNetworkServer true it targets the connection under key 0.
    /// Otherwise it scans the connection table for the one that sent this command
    /// (connectionToClient) and stops at the first match.
    /// </summary>
    [Command]
    public void CmdOpenMenu(bool isNetworkServer)
    {
        var logicManager = GameManager.GetManager<LogicManager>();
        if (logicManager.IsGameOver()) return;
        if (logicManager.IsGamePrepair() || logicManager.IsGameStart())
        {
            if (!logicManager.IsPausing)
            {
                if (isNetworkServer)
                {
                    TargetOpenMenu(NetworkServer.connections[0]);
                }
                else
                {
                    foreach (var connection in NetworkServer.connections)
                    {
                        if (connection.Value != connectionToClient) continue;
                        TargetOpenMenu(connection.Value);
                        return;
                    }
                }
            }
        }
    }
    [TargetRpc]
    private void TargetOpenMenu(NetworkConnection connection)
    {
        GameManager.GetManager<UIManager>().OpenUIWindow(GlobalConstant.KeyUIPause);
    }

    /// <summary>
    /// Same state checks as CmdOpenMenu. With isServer true, only the connection under key 0 opens
    /// the map; with false, every other connection opens it, not only the caller.
    /// </summary>
    [Command]
    public void CmdOpenMap(bool isServer)
    {
        var logicManager = GameManager.GetManager<LogicManager>();
        if (logicManager.IsGameOver()) return;
        if (logicManager.IsGamePrepair() || logicManager.IsGameStart())
        {
            if (!logicManager.IsPausing)
            {
                foreach (var connection in NetworkServer.connections.Values)
                {
                    if (isServer && connection == NetworkServer.connections[0])
                    {
                        TargetOpenMap(connection);
                    }
                    else if (!isServer && connection != NetworkServer.connections[0])
                    {
                        TargetOpenMap(connection);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Opens the tab window, then raises UITabSelectEvent with -1 on that client.
    /// </summary>
    [TargetRpc]
    private void TargetOpenMap(NetworkConnection connection)
    {
        GameManager.GetManager<UIManager>().OpenUIWindow(GlobalConstant.KeyUITab);
        EventDispatcher.Instance.Raise(new UITabSelectEvent(-1));
    }
    /// <summary>
    /// These three Commands pass straight to LogicManager on the server, with no state check here.
    /// </summary>
    [Command]
    public void CmdGameSuspend()
    {
        GameManager.GetManager<LogicManager>().GameSuspend();
    }

    [Command]
    public void CmdRestart()
    {
        GameManager.GetManager<LogicManager>().RestartGame();
    }

    [Command]
    public void CmdBackToBasement()
    {
        GameManager.GetManager<LogicManager>().BackToBasement();
    }

    /// <summary>
    /// Sets the static flag on every peer, host included.
    /// </summary>
    [ClientRpc]
    public void RpcSetBasementWillShowIntro()
    {
        BasementScene.WillShowIntro = true;
    }
    #endregion


    #region GameManager
    /// <summary>
    /// Server only: sends the player id, the character and the creature's GameObject, so remote
    /// clients can rebuild an SCPlayer around their own PlayerObject.
    /// </summary>
    public void AddSCPlayer(SCPlayer scPlayer)
    {
        if (!NetworkServer.active) return;
        RpcAddSCPlayer(scPlayer.creature.gameObject, scPlayer.playerId, scPlayer.character);
    }

    [ClientRpc]
    private void RpcAddSCPlayer(GameObject playerGO, int playerId, Character character)
    {
        if (NetworkServer.active) return;
        if (playerGO == null) return;

        var creature = playerGO.GetComponent<PlayerObject>();
        SCPlayer sCPlayer = new SCPlayer(playerId, character, creature);
        GameManager.GetManager<LogicManager>().AddPlayer(sCPlayer);
    }
    /// <summary>
    /// Only the GameObject is sent; clients match it against their own player list.
    /// </summary>
    public void RemoveSCPlayer(SCPlayer scPlayer)
    {
        if (!NetworkServer.active) return;
        RpcRemoveSCPlayer(scPlayer.creature.gameObject);
    }
    [ClientRpc]
    private void RpcRemoveSCPlayer(GameObject playerGO)
    {
        if (NetworkServer.active) return;
        if (playerGO == null) return;

        var logicManager = GameManager.GetManager<LogicManager>();
        // Loops over a copy because RemovePlayer changes the player collection. Every entry whose
        // creature is playerGO is removed.
        foreach (var p in logicManager.GetPlayers().ToArray())
        {
            if (p.creature.gameObject == playerGO)
            {
                logicManager.RemovePlayer(p);
            }
        }
    }

    /// <summary>
    /// Server only: remote clients empty the collection returned by GetPlayers in place.
    /// </summary>
    public void ClearSCPlayer()
    {
        if (!NetworkServer.active) return;
        RpcClearSCPlayer();
    }
    [ClientRpc]
    private void RpcClearSCPlayer()
    {
        if (NetworkServer.active) return;
        GameManager.GetManager<LogicManager>().GetPlayers().Clear();
    }
    #endregion


    #region LootManager
    /// <summary>
    /// Runs on every peer, host included, unlike RpcClearLootObject, which the host skips.
    /// </summary>
    [ClientRpc]
    public void RpcOpenLootObject(Vector3Int pos)
    {
        GameManager.GetManager<LootManager>().OpenLootObject(pos);
    }
    
    [ClientRpc]
    public void RpcCloseAllLootObject()
    {
        GameManager.GetManager<LootManager>().CloseAllLootObject();
    }
    
    [ClientRpc]
    public void RpcClearLootObject()
    {
        if (NetworkServer.active) return;
        GameManager.GetManager<LootManager>().ClearLootObject();
    }
    #endregion

    #region LevelManager
    #region LevelMap RPC
    /// <summary>
    /// A null map is sent as a null string so clients clear theirs. Otherwise the map goes through
    /// Serialize and SaveToBinaryBase64, and RpcSyncMap reverses both steps.
    /// </summary>
    public void SyncMap(LevelMap map)
    {
        if (map == null)
        {
            RpcSyncMap(null);
            return;
        }
        RpcSyncMap(map.Serialize().SaveToBinaryBase64());
    }
    [ClientRpc]
    private void RpcSyncMap(string mapJson)
    {
        if (NetworkServer.active) return;
        if (mapJson == null)
        {
            GameManager.GetManager<LevelManager>().Map = null;
            return;
        }
        LevelMap map = LevelMap.Deserialize(SimpleJSON.JSONNode.LoadFromBinaryBase64(mapJson));
        GameManager.GetManager<LevelManager>().Map = map;
    }

    /// <summary>
    /// Looks up the room by grid position in the client's synced map, so RpcSyncMap must arrive
    /// first; with no map the call is ignored.
    /// </summary>
    [ClientRpc]
    public void RpcSyncCurrentRoom(Vector3Int pos)
    {
        if (NetworkServer.active) return;
        var level = GameManager.GetManager<LevelManager>();
        LevelMap map = level.Map;
        if (map == null) return;
        level.CurrentRoom = map.nodes[pos];
    }

    [ClientRpc]
    public void RpcClearCurrentRoom()
    {
        if (NetworkServer.active) return;
        GameManager.GetManager<LevelManager>().CurrentRoom = null;
    }

    /// <summary>
    /// Same scheme as SyncMap: null clears the client's task, and anything else travels as a binary
    /// Base64 string.
    /// </summary>
    public void SyncMonumentTimeTask(MonumentTimeTask task)
    {
        if (task == null)
        {
            RpcMonumentTimeTask(null);
            return;
        }
        RpcMonumentTimeTask(task.Serialize().SaveToBinaryBase64());
    }

    [ClientRpc]
    public void RpcMonumentTimeTask(string taskJson)
    {
        if (NetworkServer.active) return;
        if (taskJson == null)
        {
            GameManager.GetManager<LevelManager>().MonumentTimeTask = null;
            return;
        }
        MonumentTimeTask task = MonumentTimeTask.Deserialize(SimpleJSON.JSONNode.LoadFromBinaryBase64(taskJson));
        GameManager.GetManager<LevelManager>().MonumentTimeTask = task;
    }

    /// <summary>
    /// Remote clients reset exploration on their synced map, if one exists.
    /// </summary>
    [ClientRpc]
    public void RpcResetExploreStatus()
    {
        if (NetworkServer.active) return;
        var map = GameManager.GetManager<LevelManager>().Map;
        if (map == null) return;
        map.ResetExploreStatus();
    }

    /// <summary>
    /// ExplorePos hands the node to the map, while RpcSetExplore only sets that node's HadExplored
    /// flag.
    /// </summary>
    [ClientRpc]
    public void RpcExplorePos(Vector3Int pos)
    {
        if (NetworkServer.active) return;
        var map = GameManager.GetManager<LevelManager>().Map;
        if (map == null) return;
        map.ExplorePos(map.nodes[pos]);
    }

    [ClientRpc]
    public void RpcSetExplore(Vector3Int pos)
    {
        if (NetworkServer.active) return;
        var map = GameManager.GetManager<LevelManager>().Map;
        if (map == null) return;
        map.nodes[pos].HadExplored = true;
    }

    /// <summary>
    /// Marks the room node at pos as loaded on remote clients.
    /// </summary>
    [ClientRpc]
    public void RpcSetLoad(Vector3Int pos)
    {
        if (NetworkServer.active) return;
        var map = GameManager.GetManager<LevelManager>().Map;
        if (map == null) return;
        map.nodes[pos].HadLoad = true;
    }

    /// <summary>
    /// Corridors are keyed by Vector3, not the Vector3Int used for room nodes.
    /// </summary>
    [ClientRpc]
    public void RpcSetLoadCorridor(Vector3 pos)
    {
        if (NetworkServer.active) return;
        var map = GameManager.GetManager<LevelManager>().Map;
        if (map == null) return;
        map.corridors[pos].HadLoad = true;
    }

    /// <summary>
    /// Remote clients redraw the map; RpcRaiseUpdateEvent calls UpdateMap instead.
    /// </summary>
    [ClientRpc]
    public void RpcRaiseRepaintEvent()
    {
        if (NetworkServer.active) return;
        GameManager.GetManager<LevelManager>().RepaintMap();
    }

    [ClientRpc]
    public void RpcRaiseUpdateEvent()
    {
        if (NetworkServer.active) return;
        GameManager.GetManager<LevelManager>().UpdateMap();
    }
    #endregion

    /// <summary>
    /// Runs on the server and loads the room at pos, entered from location; it is ignored while no
    /// map exists.
    /// </summary>
    [Command]
    public void CmdLoadRoomNode(Vector3Int pos, RoomExit.Location location)
    {
        var level = GameManager.GetManager<LevelManager>();
        if (level.Map == null) return;
        level.LoadRoom(level.Map.nodes[pos], location);
    }
    
    /// <summary>
    /// Sets the static LevelMap.HadExplored on the class, not a field of the current map.
    /// </summary>
    [ClientRpc]
    public void RpcShowAllMap()
    {
        if (NetworkServer.active) return;
        LevelMap.HadExplored = true;
    }
    
    /// <summary>
    /// Locks the client's current map, if one exists.
    /// </summary>
    [ClientRpc]
    public void RpcLostCurrentMap()
    {
        if (NetworkServer.active) return;
        var level = GameManager.GetManager<LevelManager>();
        if (level.Map == null) return;
        level.Map.IsLock = true;
    }
    
    [ClientRpc]
    public void RpcResetLevel()
    {
        if (NetworkServer.active) return;
        GameManager.GetManager<LevelManager>().ResetLevel();
    }
    
    /// <summary>
    /// Decodes a GameMode sent as binary Base64 SimpleJSON and registers it on remote clients.
    /// </summary>
    [ClientRpc]
    public void RpcAddGameMode(string json)
    {
        if (NetworkServer.active) return;
        GameMode mode = GameMode.Deserialize(SimpleJSON.JSONNode.LoadFromBinaryBase64(json));
        GameManager.GetManager<LevelManager>().AddGameMode(mode);
    }
    
    /// <summary>
    /// Runs on every peer, host included.
    /// </summary>
    [ClientRpc]
    public void RpcInitRoomInvoke()
    {
        GameManager.GetManager<LevelManager>().InitRoomInvoke();
    }
    #endregion

    #region Inventory
    /// <summary>
    /// Resets the inventory on every peer, host included.
    /// </summary>
    [ClientRpc]
    public void RpcResetInventory()
    {
        GameManager.GetManager<LogicManager>().ResetInventory();
    }
    /// <summary>
    /// On a client, the buff is serialized and sent as a Command. The server runs
    /// CmdPutInInventory, which calls this method again and now takes the server branch: apply to
    /// the server inventory, then broadcast. An index of -1 passes unchanged to PutInBuff.
    /// </summary>
    public void PutInInventory(BuffAddWeaponBuff buff, int index = -1)
    {
        var json = buff.Serialize().SaveToBinaryBase64();
        if (!NetworkServer.active)
        {
            CmdPutInInventory(json, index);
            return;
        }
        // The server applies the change first. RpcPutInInventory skips the host, so the host's
        // inventory is not filled twice.
        GameManager.GetManager<LogicManager>().GetInventory().PutInBuff(buff, index);
        RpcPutInInventory(json, index);
    }
    /// <summary>
    /// Commands take plain parameters, so the buff is rebuilt from the string before re-entering
    /// PutInInventory.
    /// </summary>
    [Command]
    private void CmdPutInInventory(string json, int index)
    {
        var buff = Buff.Deserialize(SimpleJSON.JSONNode.LoadFromBinaryBase64(json));
        PutInInventory(buff as BuffAddWeaponBuff, index);
    }
    [ClientRpc]
    private void RpcPutInInventory(string json, int index)
    {
        if (NetworkServer.active) return;
        var buff = Buff.Deserialize(SimpleJSON.JSONNode.LoadFromBinaryBase64(json));
        GameManager.GetManager<LogicManager>().GetInventory().PutInBuff(buff as BuffAddWeaponBuff, index);
    }
    /// <summary>
    /// Only the slot index crosses the network, so buffs[index] must name the same buff in every
    /// peer's inventory. The server resolves it and re-enters this method on its own branch.
    /// </summary>
    public void TakeOutInventory(BuffAddWeaponBuff buff)
    {
        if (!NetworkServer.active)
        {
            CmdTakeOutInventory(buff.Index);
            return;
        }
        GameManager.GetManager<LogicManager>().GetInventory().TakeOutBuff(buff);
        RpcTakeOutInventory(buff.Index);
    }
    [Command]
    private void CmdTakeOutInventory(int index)
    {
        var inventory = GameManager.GetManager<LogicManager>().GetInventory();
        TakeOutInventory(inventory.buffs[index]);
    }
    /// <summary>
    /// Remote clients look the buff up by the same index and take it out.
    /// </summary>
    [ClientRpc]
    private void RpcTakeOutInventory(int index)
    {
        if (NetworkServer.active) return;
        var inventory = GameManager.GetManager<LogicManager>().GetInventory();
        inventory.TakeOutBuff(inventory.buffs[index]);
    }
    #endregion
    #region CinemachineManager
    /// <summary>
    /// Runs on every peer, host included, and uses the local player's copy through Instance. A new
    /// point starts at the local player and chases the boss at a max speed of 3, offset 1.5 units
    /// up. It joins the camera targets with the arguments 0.5 and 1.
    /// </summary>
    [ClientRpc]
    public void RpcAddBossCameraTarget(GameObject target)
    {
        var player = Instance.player;
        if (player == null)
        {
            Debug.LogWarning($"Player丢失");
            return;
        }

        var creature = target.GetComponent<CreatureObject>();
        var point = new GameObject("CameraTargetPoint");
        point.transform.position = player.transform.position;
        var followTarget = point.AddComponent<FollowTarget>();
        followTarget.SetMaxSpeed(3f);
        followTarget.SetTarget(creature.transform, Vector3.up * 1.5f);
        CameraController.Main.AddTarget(point.transform, 0.5f, 1f);
        // When the boss is killed, the point releases it, glides back to the player over 1.5
        // seconds, and is then destroyed and removed from the camera targets.
        creature.OnAfterKilled += delegate ()
        {
            if (point != null)
            {
                if (followTarget != null) followTarget.SetTarget(null);
                point.transform.DOMove(player.transform.position, 1.5f)
                    .OnComplete(() => { Destroy(point); CameraController.Main.RemoveTarget(point.transform); });
            }
        };
    }
    #endregion


    #region HardModeScene
    /// <summary>
    /// Remote clients load hard mode; the host is skipped.
    /// </summary>
    [ClientRpc]
    public void RpcLoadHardMode(bool isBossRush)
    {
        if (NetworkServer.active) return;
        GameManager.GetManager<LogicManager>().LoadHardMode(isBossRush);
    }

    [ClientRpc]
    public void RpcUnloadHardMode()
    {
        if (NetworkServer.active) return;
        GameManager.GetManager<LogicManager>().UnloadHardMode();
    }

    /// <summary>
    /// Runs on every peer; every object tagged FogOfWar must carry a FogOfWar component.
    /// </summary>
    [ClientRpc]
    public void RpcResetFog()
    {
        var fogs = GameObject.FindGameObjectsWithTag("FogOfWar");
        foreach (var fog in fogs)
        {
            fog.GetComponent<FogOfWar>().Reset();
        }
    }
    #endregion


    #region SceneTransition
    /// <summary>
    /// Remote clients save the current scene under _saveKey.
    /// </summary>
    [ClientRpc]
    public void RpcSaveCurrentScene(string _saveKey)
    {
        if (NetworkServer.active) return;
        SceneStorageManager.SharedInstance.SaveCurrentSceneFunction(_saveKey);
    }

    [ClientRpc]
    public void RpcSetSceneKey(string _saveKey)
    {
        if (NetworkServer.active) return;
        SceneStorageManager.SharedInstance.SetScenekey(_saveKey);
    }

    /// <summary>
    /// The coroutine runs on this ClientManager, so destroying it stops the fade.
    /// </summary>
    [ClientRpc]
    public void RpcFadeIn()
    {
        if (NetworkServer.active) return;
        StartCoroutine(FadeInCoroutine());
    }
    
    /// <summary>
    /// Starts fully opaque and lowers Alpha by 0.1 each frame, about ten frames. It then pins Alpha
    /// to 0 to absorb float drift and clears IsFading.
    /// </summary>
    IEnumerator FadeInCoroutine()
    {
        var sceneTransition = SceneStorageManager.SharedInstance.GetComponent<SceneTransition>();
        sceneTransition.Alpha = 1f;
        while (sceneTransition.Alpha > 0)
        {
            yield return null;
            sceneTransition.Alpha -= 0.1f;
        }
        sceneTransition.Alpha = 0f;
        sceneTransition.IsFading = false;
    }
    
    [ClientRpc]
    public void RpcFadeOut()
    {
        if (NetworkServer.active) return;
        StartCoroutine(FadeOutCoroutine());
    }
    /// <summary>
    /// Sets IsFading first, then raises Alpha by 0.1 per frame from its current value. From 0.35 it
    /// goes 0.45 up to 0.95, then 1.05, where the loop ends and Alpha is pinned to 1. IsFading
    /// stays true until FadeInCoroutine clears it.
    /// </summary>
    IEnumerator FadeOutCoroutine()
    {
        var sceneTransition = SceneStorageManager.SharedInstance.GetComponent<SceneTransition>();
        sceneTransition.IsFading = true;
        while (sceneTransition.Alpha < 1f)
        {
            yield return null;
            sceneTransition.Alpha += 0.1f;
        }
        sceneTransition.Alpha = 1f;
    }
    /// <summary>
    /// Forces full opacity at once and leaves IsFading unchanged.
    /// </summary>
    [ClientRpc]
    public void RpcFadeOutEnd()
    {
        if (NetworkServer.active) return;
        var sceneTransition = SceneStorageManager.SharedInstance.GetComponent<SceneTransition>();
        sceneTransition.Alpha = 1;
    }
    #endregion
}
