/*
 * Runs the basement hub scene. On start it may tear down networking and restart as a
 * one-connection host, then either plays the intro timeline into a looping holding timeline, or on
 * a restart goes straight to leading players out of the tent. Player-selection events switch
 * between the turnTo, selection and turnBack timelines through coroutines timed to each timeline's
 * duration. Each switch calls StopAllCoroutines first so an earlier wait cannot start a stale
 * timeline. Once characters are chosen, players are created and either guided out of the tent,
 * which raises ExitTentEvent, or sent off with an ExitRoomEvent, while NPCs showing a character
 * already in play are hidden on every client.
 */
using Mirror;
using NorbeVex;
using UnityEngine;
using UnityEngine.Playables;

/// <summary>
/// Raised once GuidePlayerExitTent has moved every player out and restored them; HardModeAltar
/// listens for it.
/// </summary>
public class ExitTentEvent : NorbeVex.Event { }
public class BasementScene : MonoBehaviour {
    public PlayableDirector intro;
    public PlayableDirector holding;
    public PlayableDirector turnTo;
    public PlayableDirector turnBack;
    public PlayableDirector selection;
    public Transform tent;
    public GameObject bgm;
    public NPCCharacter[] npcs;
    public GameObject logoEN;
    public GameObject logoCN;
    public RoomExit guideRoomExit;
    public GameObject[] hideInMultiPlayer;

    private Animator logoAnimator;

    /// <summary>
    /// Static, so it carries across scene loads; Start reads it to decide whether to reset
    /// networking and play the intro, and clears it once the intro begins.
    /// </summary>
    public static bool WillShowIntro {
        get;
        set;
    }

    /// <summary>
    /// Checked before WillShowIntro in Start; when set, the game is prepared and players leave the
    /// tent at once, and the flag is cleared so it applies to one load only.
    /// </summary>
    public static bool IsRestart {
        get;
        set;
    }

    void Awake() {
        // Registered in Awake and removed in OnDestroy, so the dispatcher never calls back into a
        // destroyed scene object.
        EventDispatcher.Instance.AddListener<PlayerSelectionStartEvent>(OnPlayerStartFinish);
        EventDispatcher.Instance.AddListener<PlayerSelectionFinishEvent>(OnPlayerSelectionFinish);
        EventDispatcher.Instance.AddListener<PlayerSelectionCancelEvent>(OnPlayerSelectionCancel);

        // Only the exact language name "Chinese" selects the Chinese logo; every other language
        // gets the English one, and logoAnimator follows whichever logo is shown.
        if (I2.Loc.LocalizationManager.CurrentLanguage == "Chinese") {
            logoEN.SetActive(false);
            logoCN.SetActive(true);
            this.logoAnimator = logoCN.GetComponent<Animator>();
        } else {
            logoEN.SetActive(true);
            logoCN.SetActive(false);
            this.logoAnimator = logoEN.GetComponent<Animator>();
        }
        NorbeVex.GameManager.GetManager<AchievementManager>().ReadAchievementFromPlatform();
        PoolManager.SharedInstance.Reset();
    }

    void OnDestroy() {
        EventDispatcher.Instance.RemoveListener<PlayerSelectionStartEvent>(OnPlayerStartFinish);
        EventDispatcher.Instance.RemoveListener<PlayerSelectionFinishEvent>(OnPlayerSelectionFinish);
        EventDispatcher.Instance.RemoveListener<PlayerSelectionCancelEvent>(OnPlayerSelectionCancel);
    }

    System.Collections.IEnumerator Start() {
        if (WillShowIntro) {
            SceneStorageManager.SharedInstance.GetComponent<SceneTransition>().ClearFading();
            // Parks the camera target group far away at (999, 999) before the intro setup runs.
            CameraController.Main.targetGroup.transform.position = new Vector3(999, 999, 0);
            if (NetworkClient.active) {
                NetworkManager.singleton.StopClient();
            }
            if (NetworkServer.active) {
                NetworkManager.singleton.StopHost();
            }
            // Waits for the old session's ClientManager to be gone before starting a new host, so
            // the next wait sees the new instance rather than the stale one.
            yield return new WaitUntil(() => {
                return ClientManager.Instance == null;
            });
            // Limits the fresh host to one connection for the intro session.
            NetworkManager.singleton.maxConnections = 1;
            NetworkManager.singleton.StartHost();
            yield return new WaitUntil(() => {
                return ClientManager.Instance != null;
            });
        }

        // Only the server drives the rest of the scene; pure clients stop here.
        if (NetworkServer.active == false) {
            yield break;
        }

        // Waits for every client to be ready so the Rpc calls made below reach them all.
        yield return new WaitUntil(() => JRNetworkManager.Instance.IsClientsReady);
        // WillShowIntro is still true at this point in the intro case, so background music is left
        // for later only when the intro will play.
        if (!WillShowIntro) {
            bgm.SetActive(true);
        }
        if (IsRestart) {
            IsRestart = false;
            NorbeVex.GameManager.GetManager<LogicManager>().PrepairGame();
            PlayerExitTent();
        } else if (WillShowIntro) {
            WillShowIntro = false;
            intro.Play();
            StartCoroutine(WaitIntroTimelineFinish());
        }
        // Hooks each NPC's character-swap callback to ChangeCharacter; this runs once per Start on
        // the server.
        for (int i = 0; i < npcs.Length; ++i) {
            npcs[i].OnChangeCharacter += ChangeCharacter;
        }
        UpdateCharacterDisplay();
    }

    System.Collections.IEnumerator WaitIntroTimelineFinish() {
        // Switches to the holding timeline exactly when the intro's duration has elapsed.
        yield return new WaitForSeconds((float)intro.duration);
        holding.Play();
    }

    public void PlayerExitTent() {
        // With more than one player, the guide exit is locked and the hideInMultiPlayer objects
        // are hidden on every client.
        if (NorbeVex.GameManager.GetManager<LogicManager>().GetPlayers().Count > 1) {
            guideRoomExit.Lockdown();
            foreach (GameObject go in hideInMultiPlayer) {
                ClientManager.Instance.RpcSetActive(go, false); //hide fnpc
            }
        }

        UpdateCharacterDisplay();
        // Stops every pending timeline wait and all five timelines so no coroutine restarts one
        // after the guided exit has been queued.
        StopAllCoroutines();
        intro.Stop();
        holding.Stop();
        turnTo.Stop();
        turnBack.Stop();
        selection.Stop();
        NorbeVex.CutsceneManager.Instance.AddTask(GuidePlayerExitTent(), null);
    }

    /// <summary>
    /// Moves each player from the tent to a point 2 units below it plus a random 0.3-unit offset,
    /// over 0.7 s. For example, with the tent at (0, 0) and an angle of 90°, the target is (0,
    /// -1.7).
    /// </summary>
    System.Collections.IEnumerator GuidePlayerExitTent() {
        float time = 0.7f;
        var players = NorbeVex.GameManager.GetManager<LogicManager>().GetPlayers();
        foreach (var p in players) {
            PlayerObject player = p.creature;
            Vector3 origin = tent.position;
            Vector3 dir = Quaternion.Euler(0, 0, Random.Range(0f, 360f)) * Vector3.right * 0.3f;
            Vector3 target = origin + Vector3.down * 2 + dir;

            // A dead player's body is placed at the path midpoint with no motion, because from and
            // to are equal, while its ghost, if any, runs the full path.
            if (!player.isAlive) {
                Vector3 center = (origin + target) / 2;
                ClientManager.Instance.RpcDOMove(player.gameObject, center, center, time);
                if (player.playerGhost != null) {
                    ClientManager.Instance.RpcDOMove(player.playerGhost.gameObject, origin, target, time);
                    player.playerGhost.GetComponent<CreatureObject>().PlayAnimation(0, "run", true, false);
                }
            } else {
                // A living player loses its trail and becomes unhurtable under the "GuidePlayer"
                // key, is snapped to the tent and synced, then runs to the target.
                player.SetTrail(false);
                player.SetCanNotBeHurt("GuidePlayer");
                player.transform.position = origin;
                player.TransmitInvoke();
                ClientManager.Instance.RpcDOMove(player.gameObject, origin, target, time);
                player.UpdateBatchQueue();
                player.PlayAnimation(0, "run", true, false);
            }

            // Pets are snapped onto the tent position, since from and to are both origin.
            foreach (var c in player.petList) {
                c.SetTrail(false);
                ClientManager.Instance.RpcDOMove(c.gameObject, origin, origin, time);
            }
        }

        // After the same 0.7 s, every player returns to idle with trail on. Living players become
        // hurtable again under the same "GuidePlayer" key that was used to block damage.
        yield return new WaitForSeconds(time);
        foreach (var p in players) {
            PlayerObject player = p.creature;

            if (!player.isAlive) {
                if (player.playerGhost != null) {
                    player.playerGhost.GetComponent<CreatureObject>().PlayAnimation(0, "idle", true, false);
                }
            } else {
                player.SetTrail(true);
                player.SetCanBeHurt("GuidePlayer");
                player.PlayAnimation(0, "idle", true, false);
            }
            foreach (var c in player.petList) {
                c.SetTrail(true);
            }
        }

        EventDispatcher.Instance.Raise(new ExitTentEvent());
    }

    /// <summary>
    /// Finds the SCPlayer whose creature is the target and the character of the NPC that fired.
    /// That character falls back to Character.unknown if the NPC is not in npcs. It then replaces
    /// the player in place.
    /// </summary>
    private void ChangeCharacter(NPCCharacter npc, PlayerObject target) {
        LogicManager logic = NorbeVex.GameManager.GetManager<LogicManager>();
        var players = logic.GetPlayers();
        SCPlayer player = null;
        for (int i = 0; i < players.Count; i++) {
            if (players[i].creature == target) {
                player = players[i];
                break;
            }
        }

        Character character = Character.unknown;
        for (int i = 0; i < npcs.Length; i++) {
            if (npcs[i] == npc) {
                character = npcs[i].character;
                break;
            }
        }

        // Position and facing are read before ReplacePlayer, then reapplied to the new object so
        // the swap keeps the player where and how it stood.
        var position = target.transform.position;
        var faceDirection = target.faceDirection;
        var go = logic.ReplacePlayer(player, character, position);
        go.transform.position = position;
        go.GetComponent<PlayerObject>().Aim(faceDirection, true);
        UpdateCharacterDisplay();
    }

    /// <summary>
    /// Shows every NPC on all clients, then hides each NPC whose character matches any player's
    /// character. With two players on different characters, exactly those two NPCs end up hidden.
    /// </summary>
    void UpdateCharacterDisplay(){
        for (int i = 0; i < npcs.Length; i++) {
            ClientManager.Instance.RpcSetActive(npcs[i].gameObject, true);
        }
        var players =NorbeVex.GameManager.GetManager<LogicManager>().GetPlayers();
        for (int i = 0; i < players.Count; i++) {
            for (int j = 0; j < npcs.Length; j++) {
                if (npcs[j].character == players[i].character) {
                    ClientManager.Instance.RpcSetActive(npcs[j].gameObject, false);
                }
            }
        }
    }

    /// <summary>
    /// Fires a trigger on the animator of whichever logo Awake activated.
    /// </summary>
    public void LogoHide() {
        logoAnimator.SetTrigger("Hide");
    }

    public void LogoDrop() {
        logoAnimator.SetTrigger("Drop");
    }

    public void ShowHomeMenu() {
        NorbeVex.GameManager.GetManager<UIManager>().OpenUIWindow(GlobalConstant.KeyUIHomeMenu);
    }

    /// <summary>
    /// Handles the start of player selection: pending waits and holding stop, and turnTo is stopped
    /// before Play so it restarts from the beginning. After turnTo's duration,
    /// WaitTurnTimelineFinish starts selection and opens the select window.
    /// </summary>
    private void OnPlayerStartFinish(PlayerSelectionStartEvent e) {
        StopAllCoroutines();
        holding.Stop();
        turnTo.Stop();
        turnTo.Play();
        StartCoroutine(WaitTurnTimelineFinish());
    }

    System.Collections.IEnumerator WaitTurnTimelineFinish() {
        yield return new WaitForSeconds((float)turnTo.duration);
        selection.Stop();
        selection.Play();

        NorbeVex.GameManager.GetManager<UIManager>().OpenUIWindow(GlobalConstant.KeyUIPlayerSelect);
    }

    private void OnPlayerSelectionFinish(PlayerSelectionFinishEvent e) {
        LogicManager logic = NorbeVex.GameManager.GetManager<LogicManager>();
        // Creates one player per chosen character, using the array index as the player's slot
        // number.
        for (int i = 0; i < e.chosenCharacters.Length; ++i) {
            logic.CreatePlayer(i, e.chosenCharacters[i]);
        }
        logic.PrepairGame();

        // Leads players out of the tent when the guide has been passed or when more than one
        // player joined; a lone new player is instead sent out through the left room exit.
        if (NorbeVex.GameManager.GetManager<DataManager>().PassGuide || NorbeVex.GameManager.GetManager<LogicManager>().GetPlayers().Count > 1) {
            PlayerExitTent();
        } else {
            ExitRoomEvent exitEvent = new ExitRoomEvent(RoomExit.Location.Left);
            EventDispatcher.Instance.Raise(exitEvent);
        }
    }

    /// <summary>
    /// Cancelling selection stops pending waits and selection, then restarts turnBack from its
    /// start.
    /// </summary>
    private void OnPlayerSelectionCancel(PlayerSelectionCancelEvent e) {
        StopAllCoroutines();
        selection.Stop();
        turnBack.Stop();
        turnBack.Play();
        StartCoroutine(WaitForTurnBackFinish());
    }

    System.Collections.IEnumerator WaitForTurnBackFinish() {
        // The home menu opens 0.5 s into turnBack, and holding restarts after the rest of
        // turnBack's duration, so the two waits add up to turnBack.duration.
        yield return new WaitForSeconds(0.5f);
        NorbeVex.GameManager.GetManager<UIManager>().OpenUIWindow(GlobalConstant.KeyUIHomeMenu);
        yield return new WaitForSeconds((float)turnBack.duration - 0.5f);
        holding.Stop();
        holding.Play();
    }
}
