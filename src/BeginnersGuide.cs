/*
 * Runs the tutorial level as a server-side sequence of rooms. Update does nothing unless
 * NetworkServer.active. Once all players stand in the start trigger, it opens door 0. Each time
 * triggers[currentRoomIndex] reports every player inside, it closes that door, moves the shared
 * revive point, advances currentRoomIndex and sets up the next lesson. While roomIsRunning is set,
 * the per-room checks in Update, and the death handler for room 5, decide when the lesson is done,
 * open the exit door and clear the flag. Door, layer and NPC changes go through ClientRpc methods
 * so clients follow the server.
 */
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using Mirror;
using NorbeVex;
using UnityEngine;

public class BeginnersGuide : NetworkBehaviour {
    public Animator[] door1;
    public Animator[] door2;
    public Animator[] door3;
    public Animator[] door4;
    public Animator[] door5;
    public Animator[] door6;
    public Animator[] door7;
    public GameObject layer1;
    public GameObject layer3;
    /// <summary>
    /// The creature inside layer3, taken when room 3 starts; room 3 can only finish once it is no
    /// longer alive.
    /// </summary>
    private CreatureObject layer3Creature;
    public GameObject layer4;
    public EnemySpawnLayer layer5;
    public Transform chestPoint;
    private GameObject chest;
    private bool isStart;
    private Coroutine selectAimCoroutine;
    /// <summary>
    /// Non-player creatures seen by the born event and not yet removed by the dead event; rooms 1
    /// and 5 treat an empty list as cleared.
    /// </summary>
    private List<CreatureObject> monsterList = new List<CreatureObject>();
    public BeginnersGuideRoomTrigger startTrigger;
    /// <summary>
    /// Entering triggers[k] starts room k+1, and revivePositions is read with the same index k.
    /// </summary>
    public BeginnersGuideRoomTrigger[] triggers;
    public BeginnersGuideRoomTrigger exitTrigger2;
    public Transform[] revivePositions;
    /// <summary>
    /// Stays 0 until triggers[0] fires, then holds the number of the room the players are in; rooms
    /// stop advancing once it reaches triggers.Length.
    /// </summary>
    private int currentRoomIndex;
    /// <summary>
    /// True from entering a room until its lesson is done; the per-room checks in Update run only
    /// while it is set.
    /// </summary>
    private bool roomIsRunning;
    public Transform revivePos;
    public Spine.Unity.SkeletonAnimation npc;
    public Transform[] npcPositions;
    public PanelChatByBeginnersGuide panelGuideBubble;
    /// <summary>
    /// Indexed by the dialogue numbers given to the ShowNpc overloads.
    /// </summary>
    [TermsPopup] public string[] dialogues;
    private Animator[][] doors;
    private List<SCPlayer> players;
    private bool isBegin1;
    private bool[] isMainSkills;
    private bool hadSkillEnd;
    /// <summary>
    /// Holds one entry per player in players order and is allocated on entering room 4; the array
    /// itself is handed to GuideBuffPickupWeapon along with the player's index.
    /// </summary>
    private bool[] isPickUpWeapons;
    private bool hadPickUpEnd;
    private bool[] isSwitchWeapons;
    private bool[] isOpenMaps;
    
    private void Start() {
        EventDispatcher.Instance.AddListener<CreatureBornEvent>(OnCreatureBorn);
        EventDispatcher.Instance.AddListener<CreatureDeadEvent>(OnCreatureDead);
        // doors[0] is door1 through doors[6] is door7. Only indices 0 to 5 are closed here; door 6
        // is first closed when room 5 is cleared.
        doors = new[] {door1, door2, door3, door4, door5, door6, door7};
        CloseDoor(0);
        CloseDoor(1);
        CloseDoor(2);
        CloseDoor(3);
        CloseDoor(4);
        CloseDoor(5);
        players = GameManager.GetManager<LogicManager>().GetPlayers();
        foreach (SCPlayer player in players) {
            // The revivePos Transform itself is passed, and Update moves that same Transform as
            // each room is entered.
            player.creature.AddBuff(new GuideBuffAutoRevive(revivePos));
        }
        layer1.gameObject.SetActive(false);
        layer3.gameObject.SetActive(false);
        StartCoroutine(CheckFrameRateCoroutine());
    }

    private void OnDestroy() {
        // The RemoveListener calls pair with the AddListener calls in Start. A chest exists only
        // after room 5 was cleared, and it is put back only while the pool manager still exists.
        GameManager.GetManager<DataManager>().PassGuide = true;
        EventDispatcher.Instance.RemoveListener<CreatureBornEvent>(OnCreatureBorn);
        EventDispatcher.Instance.RemoveListener<CreatureDeadEvent>(OnCreatureDead);
        GameManager.GetManager<LevelManager>().WaitResetGame();
        
        if (chest != null && PoolManager.SharedInstance != null) {
            TreasureChest chestChild = chest.GetComponent<TreasureChest>();
            chestChild.PutBack();
        }
    }

    private IEnumerator CheckFrameRateCoroutine() {
        yield break;
    }

    void Update() {
        if (!NetworkServer.active) {
            return;
        }
        // Starting needs the guide not yet started, every player inside startTrigger, and no
        // aim-selection coroutine. The coroutine handle stays set afterwards, so this branch never
        // runs twice.
        if (!isStart && startTrigger.IsReady() && selectAimCoroutine == null) {
            var hadController = false;
            foreach (var sCPlayer in players) {
                var controller = sCPlayer.Input.controllers.GetLastActiveController();
                // A player counts as using a gamepad only when the last active controller is not
                // null, keyboard or mouse; one such player is enough to offer the aim style
                // choice.
                if (controller == null || controller.type == Rewired.ControllerType.Keyboard ||
                    controller.type == Rewired.ControllerType.Mouse) {
                    continue;
                }
                hadController = true;
            }
            if (hadController) {
                selectAimCoroutine = StartCoroutine(AimStyleSelectCoroutine());
            }
            else {
                ShowNpc(currentRoomIndex, 0, true);
                isStart = true;
                npc.state.SetAnimation(0, "jump_out", false);
                npc.state.AddAnimation(0, "idle", true, 0);
                OpenDoor(0);
            }
        }
        if (roomIsRunning) {
            switch (currentRoomIndex) {
                case 1:
                    // Entering room 1 leaves monsterList empty until layer1's monsters are born,
                    // so isBegin1 waits for the first one; without it, the empty list would open
                    // the door on the first frame.
                    if (monsterList.Count != 0 && !isBegin1) {
                        ShowNpc(currentRoomIndex, 8, true);
                        npc.state.SetAnimation(0, "talking", true);
                        isBegin1 = true;
                    }
                    if (isBegin1 && monsterList.Count == 0) {
                        OpenDoor(currentRoomIndex);
                        ShowNpc(currentRoomIndex, 10, true);
                        npc.state.SetAnimation(0, "alarm", false);
                        npc.state.AddAnimation(0, "happy", true, 0);
                        roomIsRunning = false;
                    }
                    break;
                case 2:
                    if (exitTrigger2.IsReady()) {
                        OpenDoor(currentRoomIndex);
                        ShowNpc(currentRoomIndex, 11, true);
                        npc.state.SetAnimation(0, "happy", true);
                        roomIsRunning = false;
                    }
                    break;
                case 3:
                    // These returns leave Update, so the room-advance check at its end is skipped
                    // for this frame. Every player must release MainSkill at least once; dialogue
                    // 9 then shows once, and the door waits for layer3Creature to die.
                    for (int i = 0; i < players.Count; i++) {
                        if (players[i].Input.GetButtonUp("MainSkill")) {
                            isMainSkills[i] = true;
                        }
                    }
                    foreach (bool b in isMainSkills) {
                        if (!b) {
                            return;
                        }
                    }
                    if (layer3Creature.isAlive) {
                        if (!hadSkillEnd) {
                            hadSkillEnd = true;
                            ShowNpc(currentRoomIndex, 9, true);
                        }
                        return;
                    }
                    ShowNpc(currentRoomIndex, 12, true);
                    npc.state.SetAnimation(0, "happy", true);
                    OpenDoor(currentRoomIndex);
                    roomIsRunning = false;
                    break;
                case 4:
                    // Switch releases are recorded from the moment the room starts, even before
                    // any pickup. Unlike room 3, one player picking up and one player switching is
                    // enough.
                    for (int i = 0; i < players.Count; i++) {
                        if (players[i].Input.GetButtonUp("Switch")) {
                            isSwitchWeapons[i] = true;
                        }
                    }
                    var hadPickup = false;
                    foreach (bool b in isPickUpWeapons) {
                        if (b) {
                            hadPickup = true;
                        }
                    }
                    if (hadPickup == false) {
                        return;
                    }
                    if (!hadPickUpEnd) {
                        hadPickUpEnd = true;
                        ShowNpc(currentRoomIndex, 5, "Switch", false);
                    }
                    var hadSwitch = false;
                    foreach (bool b in isSwitchWeapons) {
                        if (b) {
                            hadSwitch = true;
                        }
                    }
                    if (hadSwitch == false) {
                        return;
                    }
                    ShowNpc(currentRoomIndex, 13, true);
                    npc.state.SetAnimation(0, "happy", true);
                    // Once the lesson is done, the pickup buff is taken off every player.
                    foreach (SCPlayer player in players) {
                        player.creature.RemoveBuff<GuideBuffPickupWeapon>();
                    }
                    OpenDoor(currentRoomIndex);
                    roomIsRunning = false;
                    break;
                case 6:
                    // Any single player releasing Map finishes room 6. Room 5 has no case here
                    // because OnCreatureDead ends it.
                    for (int i = 0; i < players.Count; i++) {
                        if (players[i].Input.GetButtonUp("Map")) {
                            isOpenMaps[i] = true;
                        }
                    }
                    var hadOpenMap = false;
                    foreach (var b in isOpenMaps) {
                        if (b) {
                            hadOpenMap = true;
                        }
                    }
                    if (hadOpenMap == false) {
                        return;
                    }
                    OpenDoor(currentRoomIndex);
                    ShowNpc(currentRoomIndex, 7, true);
                    npc.state.AddAnimation(0, "happy", true, 0);
                    roomIsRunning = false;
                    break;
            }
        }
        // This check runs after the room checks, so a room set up here first runs its checks on
        // the next frame, when its flag arrays exist. The door closed is the one just passed: with
        // currentRoomIndex 0, triggers[0] closes door 0, moves the revive point to
        // revivePositions[0] and starts room 1.
        if (currentRoomIndex < triggers.Length && triggers[currentRoomIndex].IsReady()) {
            CloseDoor(currentRoomIndex);
            revivePos.position = revivePositions[currentRoomIndex].position;
            currentRoomIndex++;
            roomIsRunning = true;
            switch (currentRoomIndex) {
                case 1:
                    ShowNpc(currentRoomIndex, 1, "Attack", false);
                    npc.state.SetAnimation(0, "talking", true);
                    layer1.gameObject.SetActive(true);
                    break;
                case 2:
                    ShowNpc(currentRoomIndex, 2, "MinorSkill", false);
                    npc.state.SetAnimation(0, "talking", true);
                    foreach (SCPlayer player in players) {
                        var playerObject = player.creature;
                        // Room 2 raises the energy heal rate by 100 for the MinorSkill lesson;
                        // entering room 3 takes the same 100 off.
                        playerObject.NetworkenergyHealRateMultiple = playerObject.energyHealRateMultiple + 100;
                    }
                    break;
                case 3:
                    ShowNpc(currentRoomIndex, 3, "MainSkill", false);
                    npc.state.SetAnimation(0, "start_your_show", true);
                    // The RPC activates layer3 on clients and the next line activates it on the
                    // server. The server then takes and initialises the creature whose death ends
                    // room 3.
                    RpcSetActiveLayer3();
                    layer3.gameObject.SetActive(true);
                    layer3Creature = layer3.GetComponentInChildren<CreatureObject>();
                    layer3Creature.Init();
                    foreach (SCPlayer player in players) {
                        var playerObject = player.creature;
                        playerObject.NetworkenergyHealRateMultiple = playerObject.energyHealRateMultiple - 100;
                    }
                    isMainSkills = new bool[players.Count];
                    foreach (SCPlayer player in players) {
                        player.creature.currentSkill.UpdateCD(1);
                    }
                    break;
                case 4:
                    ShowNpc(currentRoomIndex, 4, "Interaction", false);
                    npc.state.SetAnimation(0, "talking", true);
                    RpcSetActiveLayer4();
                    isPickUpWeapons = new bool[players.Count];
                    isSwitchWeapons = new bool[players.Count];
                    for (int i = 0; i < players.Count; i++) {
                        var playerObject = players[i].creature;
                        // A player already holding more than one weapon counts as having picked
                        // one up and gets no pickup buff.
                        if (playerObject.weaponList.Count > 1) {
                            isPickUpWeapons[i] = true;
                        }
                        else {
                            playerObject.AddBuff(new GuideBuffPickupWeapon(isPickUpWeapons, i));
                        }
                    }
                    break;
                case 5:
                    ShowNpc(currentRoomIndex, 6, true);
                    npc.state.SetAnimation(0, "talking", true);
                    // Room 5 ends in OnCreatureDead once its spawned creatures are all gone.
                    StartCoroutine(layer5.StartSpawn());
                    break;
                case 6:
                    isOpenMaps = new bool[players.Count];
                    ShowNpc(currentRoomIndex, 15, "Map", false);
                    npc.state.SetAnimation(0, "talking", true);
                    break;
            }
        }
    }

    [ClientRpc]
    private void RpcSetActiveLayer3() {
        layer3.gameObject.SetActive(true);
    }
    [ClientRpc]
    private void RpcSetActiveLayer4() {
        layer4.gameObject.SetActive(true);
    }

    /// <summary>
    /// Shows dialogue 16 at NPC position 0. After 1.5 s it sets manual aim (1) as the default and
    /// opens a popup whose callback switches to auto aim (2). It starts the guide 0.1 s later
    /// without waiting for the popup to be answered.
    /// </summary>
    private IEnumerator AimStyleSelectCoroutine() {
        ShowNpc(0, 16, false);
        npc.state.SetAnimation(0, "jump_out", false);
        npc.state.AddAnimation(0, "idle", true, 0);
        yield return new WaitForSeconds(1.5f);
        SetAimStyle(false);
        GameManager.GetManager<UIManager>().OpenPopupWindow("menu_label_guideAimStyle", "menu_label_guideAimStyle_tip", () => { SetAimStyle(true); },
            0);
        yield return new WaitForSeconds(0.1f);
        ShowNpc(currentRoomIndex, 0, true);
        isStart = true;
        OpenDoor(0);
    }

    private void SetAimStyle(bool isAutoAim) {
        SettingManager.SetAimStyle(isAutoAim ? 2 : 1);
    }

    /// <summary>
    /// Returns two icons for the speech bubble. When IsSinglePlayer is false, or there is one
    /// player, only the first is filled and the second is null; otherwise players 0 and 1 each get
    /// their own. Each filled Attack icon is flagged from player 0's last active controller.
    /// </summary>
    IconInfo[] GetIconsByAction(string actionName) {
        IconInfo[] result;
        var playerNum = players.Count;
        if (JRNetworkManager.Instance.IsSinglePlayer == false) {
            playerNum = 1;
        }
        if (playerNum == 1) {
            result = new[]
                {RewiredActionIcon.GetIconByAction(actionName), null};
        }
        else {
            result = new[]
                {
                    RewiredActionIcon.GetIconByAction(actionName, 0),
                    RewiredActionIcon.GetIconByAction(actionName, 1)
                };
        }
        for (var index = 0; index < playerNum; index++) {
            var controller = Rewired.ReInput.players.GetPlayer(0).controllers.GetLastActiveController();
            if (GameManager.GetManager<PlatformManager>().IsJoyLeftOrRight(controller) &&
                actionName == nameof(RewiredActionIcon.Attack)) {
                result[index].IsSwitchJoyAndAttack = true;
            }
        }
        return result;
    }

    private void OnCreatureBorn(CreatureBornEvent e) {
        if (e.creature.Faction == Faction.Player) {
            return;
        }
        monsterList.Add(e.creature);
    }

    /// <summary>
    /// Only room 5 reacts. When its last non-player creature dies, the NPC hides, door 5 opens and
    /// door 6 closes. An area-clear effect is taken from the pool, and a guide chest is placed at
    /// chestPoint and kept for OnDestroy.
    /// </summary>
    private void OnCreatureDead(CreatureDeadEvent e) {
        if (e.creature.Faction == Faction.Player) {
            return;
        }
        monsterList.Remove(e.creature);
        var index = currentRoomIndex;
        switch (index) {
            case 5:
                if (monsterList.Count == 0) {
                    ShowNpc(currentRoomIndex, 14, true);
                    npc.state.SetAnimation(0, "start_your_show", false);
                    npc.state.AddAnimation(0, "hide", false, 0);
                    npc.state.AddAnimation(0, "hide_ing", false, 0);
                    OpenDoor(currentRoomIndex);
                    CloseDoor(6);
                    roomIsRunning = false;
                    PoolManager.SharedInstance.GetEntity(GlobalConstant.KeyAreaClear);
                    chest = GameManager.GetManager<LootManager>().GenerateChest(ChestType.Guide);
                    GameManager.GetManager<LootManager>().ShowChest(chest, chestPoint.position);
                }
                return;
        }
    }

    /// <summary>
    /// On a host, the server applies the change directly and RpcOpenDoor returns early there, so
    /// the door is not changed twice; other clients apply it through the RPC.
    /// </summary>
    public void OpenDoor(int doorIndex) {
        if (NetworkServer.active) {
            RpcOpenDoor(doorIndex);
        }
        OpenDoorFunction(doorIndex);
    }
    [ClientRpc]
    private void RpcOpenDoor(int doorIndex) {
        if (NetworkServer.active) {
            return;
        }
        OpenDoorFunction(doorIndex);
    }

    /// <summary>
    /// Unlocking clears each door's IsLock animator flag and turns its collider off so players can
    /// pass; CloseDoorFunction reverses both.
    /// </summary>
    private void OpenDoorFunction(int doorIndex) {
        foreach (var d in doors[doorIndex]) {
            d.SetBool("IsLock", false);
            d.GetComponent<Collider2D>().enabled = false;
        }
    }

    public void CloseDoor(int doorIndex) {
        if (NetworkServer.active) {
            RpcCloseDoor(doorIndex);
        }
        CloseDoorFunction(doorIndex);
    }
    [ClientRpc]
    private void RpcCloseDoor(int doorIndex) {
        if (NetworkServer.active) {
            return;
        }
        CloseDoorFunction(doorIndex);   
    }

    private void CloseDoorFunction(int doorIndex) {
        foreach (var d in doors[doorIndex]) {
            d.SetBool("IsLock", true);
            d.GetComponent<Collider2D>().enabled = true;
        }
    }

    /// <summary>
    /// Unlike doors, NPC and bubble changes happen only inside the RPC. In the RPC methods, the int
    /// parameter named npc hides the npc field and selects an entry of npcPositions.
    /// </summary>
    private void ShowNpc(int npc, int dialogue, bool isEnd) {
        RpcShowNpc(npc, dialogue, isEnd);
    }
    [ClientRpc]
    private void RpcShowNpc(int npc, int dialogue, bool isEnd) {
        ShowNpc(npc);    
        panelGuideBubble.gameObject.SetActive(true);
        panelGuideBubble.ShowPanel(dialogues[dialogue], isEnd);
    }

    private void ShowNpc(int npc, int dialogue, string actionName, bool isEnd) {
        RpcShowNpc2(npc, dialogue, actionName, isEnd);
    }
    [ClientRpc]
    private void RpcShowNpc2(int npc, int dialogue, string actionName, bool isEnd) {
        ShowNpc(npc);
        panelGuideBubble.gameObject.SetActive(true);
        panelGuideBubble.ShowPanel(dialogues[dialogue], GetIconsByAction(actionName)[0], GetIconsByAction(actionName)[1], isEnd);
    }

    /// <summary>
    /// Moves the NPC to npcPositions[npcId], then places a pooled smoke effect one unit above it
    /// and the bubble four units above.
    /// </summary>
    private void ShowNpc(int npcId) {
        npc.transform.position = npcPositions[npcId].position;
        PoolManager.SharedInstance.GetEntity(GlobalConstant.KeyFXSmokeS).transform.position =
            npc.transform.position + Vector3.up;
        panelGuideBubble.transform.position = npc.transform.position + new Vector3(0, 4, 0);
    }
}
