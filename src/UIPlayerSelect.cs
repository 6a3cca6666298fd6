/*
 * Runs the character selection screen. Each slot (a local player, or in LAN play the local and the
 * remote player) moves a highlight over pickList, then picks an unlocked character or buys a
 * locked one with Core. Once every slot has a pick, the screen closes and raises
 * PlayerSelectionFinishEvent with the chosen characters. Input comes from polling in Update and
 * from the mouse callbacks. Locally, changes go straight to CertainHighlightCharacter and
 * CertainPickCharacter; in network mode they are sent as commands and both slots are rebuilt from
 * the synced player statuses in OnPlayerChange. highlightCharacters and chosenCharacters, indexed
 * by slot, are the state all of these share.
 */
using DG.Tweening;
using I2.Loc;
using Mirror;
using Rewired;
using NorbeVex;
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIPlayerSelect : UIBase {
    public UIPlayerSelectItem[] pickList;
    public List<FollowTarget> selectors;
    public List<GameObject> poses1, poses2;
    /// <summary>
    /// Pose lists per panel index. Init sets entry 2 to poses1 again, so solo mode, which uses
    /// index 2, shows poses1.
    /// </summary>
    public List<GameObject>[] poses;
    public List<Transform> poseShells;
    public List<Image> hps, sps, weapons, gadgets;
    public List<Localize> nameTerms, titleTerms, featureTerms;
    public List<Animator> selectionAnimators;
    public List<RectTransform> selectionSigns;
    public List<GameObject> soloDisables;
    public List<UIPlayerSelectPrompt> prompts;
    public AnimationClip hideAnimation;
    public Transform titleObj;

    [Header("MOBLIE")]
    public Button comfirmButton;

    /// <summary>
    /// Per-slot state: the character each slot has highlighted and the one it has confirmed, with
    /// Character.unknown meaning none. Both are sized in OnEnable and recreated with two entries by
    /// OnPlayerChange in network mode.
    /// </summary>
    private Character[] highlightCharacters, chosenCharacters;
    /// <summary>
    /// Time.time of each slot's last accepted input step, read and written by TimeControl.
    /// </summary>
    private float[] lastSteps;
    /// <summary>
    /// True only when every slot has a confirmed character.
    /// </summary>
    private bool IsReady {
        get {
            foreach (Character c in chosenCharacters)
                if (c == Character.unknown)
                    return false;
            return true;
        }
    }

    private bool isRunning;
    private Animator animator;
    private Tween titleTween;
    /// <summary>
    /// isNetwork is set when a LAN receiver exists. isClient is set when networked without an
    /// active server; a client then mirrors slot indexes (1 - slot) for outlines and selectors.
    /// </summary>
    private bool isNetwork, isClient;

    public override void Init() {
        base.Init();
        animator = GetComponent<Animator>();
        operablePlayers = new List<Player>();

        // Each per-panel list gets a third entry at index 2, which GetRealIndex returns in solo
        // mode. Selectors, animators, signs and prompts alias entry 0, while stat bars, item icons
        // and text terms alias entry 1.
        selectors.Add(selectors[0]);

        poses = new List<GameObject>[] { poses1, poses2, poses1 };
        hps.Add(hps[1]);
        sps.Add(sps[1]);
        weapons.Add(weapons[1]);
        gadgets.Add(gadgets[1]);
        nameTerms.Add(nameTerms[1]);
        titleTerms.Add(titleTerms[1]);
        featureTerms.Add(featureTerms[1]);
        selectionAnimators.Add(selectionAnimators[0]);
        selectionSigns.Add(selectionSigns[0]);

        prompts.Add(prompts[0]);

        // The mobile confirm button uses the same coroutine as keyboard submit. EndSelection does
        // nothing until every slot has picked.
        comfirmButton.onClick.AddListener(() => {
            StartCoroutine(EndSelection());
        });
    }

    protected override void OnEnable() {
        base.OnEnable();
        LogicManager logic = GameManager.GetManager<LogicManager>();

        foreach (UIPlayerSelectPrompt p in prompts)
            p.gameObject.SetActive(false);

        // Outside single-player the local team counts as one, which hides soloDisables. In network
        // mode the arrays below are still sized for two slots, one per connected player.
        int localTeamSize = logic.localTeamSize;
        if (!JRNetworkManager.Instance.IsSinglePlayer)
            localTeamSize = 1;
        if (localTeamSize == 1) {
            foreach (GameObject o in soloDisables)
                o.SetActive(false);
        } else {
            foreach (GameObject o in soloDisables)
                o.SetActive(true);
        }

        foreach (UIPlayerSelectItem item in pickList) {
            item.CancelHighlight();
            item.CancelPick();
        }
        isNetwork = UILANGameNetworkReceiver.Instance != null;
        isClient = isNetwork && !NetworkServer.active;
        localTeamSize = isNetwork ? 2 : localTeamSize;
        highlightCharacters = new Character[localTeamSize];
        chosenCharacters = new Character[localTeamSize];

        // Runs CancelPickCharacter for every slot of the fresh array before lastSteps is created.
        for (int j = 0; j < localTeamSize; j++)
            CancelPickCharacter(j);
        lastSteps = new float[localTeamSize];

        // Network mode takes its state from the synced statuses and listens for changes until
        // OnDisable unsubscribes. Local mode starts slot i on item i + 1 without a sound, so
        // pickList needs at least one more item than there are slots.
        if (isNetwork) {
            UILANGameNetworkReceiver.Instance.OnPlayerChange += OnPlayerChange;
            OnPlayerChange();
        } else {
            for (int i = 0; i < localTeamSize; i++) {
                // Set to unknown first, so CertainHighlightCharacter does not try to clear a
                // highlight from a stale entry.
                highlightCharacters[i] = Character.unknown;
                CertainHighlightCharacter(i, pickList[i + 1].character, false);
            }
        }
        comfirmButton.gameObject.SetActive(false);
        // Lock tints are refreshed on every opening, so unlocks made while the screen was closed
        // show up.
        UpdateUnlockView();
    }

    protected override void OnDisable() {
        base.OnDisable();

        // Closing the screen always hides the Core counter that UpdateCoreCouterView may have
        // shown.
        GameManager.GetManager<UIManager>().FruitCoreHide("UIPlayerSelect");
        if (UILANGameNetworkReceiver.Instance != null) {
            UILANGameNetworkReceiver.Instance.OnPlayerChange -= OnPlayerChange;
        }
    }

    /// <summary>
    /// Rebuilds both slots from the synced status list: highlights, picks and every item's markers
    /// are cleared, then each player's highlight and selection are replayed. List entries follow
    /// the server's order. On the server entry i maps to slot i; on a client entry 0 maps to slot
    /// 1, so slot 0 is always the local player.
    /// </summary>
    private void OnPlayerChange() {
        highlightCharacters = new Character[] { Character.unknown, Character.unknown };
        for (int j = 0; j < chosenCharacters.Length; j++)
            CancelPickCharacter(j);
        chosenCharacters = new Character[] { Character.unknown, Character.unknown };

        foreach (UIPlayerSelectItem item in pickList) {
            item.CancelHighlight();
            item.CancelPick();
        }
        SyncListPlayerStatus list = UILANGameNetworkReceiver.Instance.playerStatuses;
        for (int i = 0; i < list.Count; i++) {
            Character h = list[i].highlightCharacter;
            Character c = list[i].selectCharacter;
            int fixedIndex = NetworkServer.active ? i : (1 - i);

            if (h != Character.unknown)
                CertainHighlightCharacter(fixedIndex, h);
            if (c != Character.unknown)
                CertainPickCharacter(fixedIndex, c);
        }
    }

    public void Play() {
        isRunning = true;
    }

    public void Stop() {
        isRunning = false;
    }

    /// <summary>
    /// Polls each slot's Rewired player, but only while running and topmost. For each slot the
    /// order is cancel, then submit-all, then highlight movement or pick. A slot that has confirmed
    /// a character cannot move its highlight.
    /// </summary>
    void Update() {
        if (!isRunning || uiManager.TopUI != this)
            return;

        for (int i = 0; i < chosenCharacters.Length; i++) {
            Player player = ReInput.players.GetPlayer(i);
            //For back
            if (player.GetButtonUp("UICancel") && TimeControl(i)) {
                if (chosenCharacters[i] == Character.unknown) {
                    if (!isNetwork) {
                        MenuOut();
                        EventDispatcher.Instance.Raise(new PlayerSelectionCancelEvent());
                        return;
                    }
                } else if (isNetwork) {
                    UILANGameNetworkReceiver.Instance.CmdSelectCharacter(NetworkServer.active, highlightCharacters[i], Character.unknown);
                } else {
                    CancelPickCharacter(i);
                }
            }

            //Confirm this turn
            if (player.GetButtonDown("UISubmit") && !isNetwork && IsReady) {
                StartCoroutine(EndSelection());
            }


            //Move highlight
            if (chosenCharacters[i] == Character.unknown) {
                // An axis value beyond ±0.3 moves the highlight, with horizontal taking
                // precedence. Positive vertical moves back a row. Submit picks only when no axis
                // is held.
                if (player.GetAxis("UIHorizontal") > 0.3f) {
                    if (TimeControl(i)) {
                        TryHighlightCharacterHor(i, true);
                    }
                } else if (player.GetAxis("UIHorizontal") < -0.3f) {
                    if (TimeControl(i)) {
                        TryHighlightCharacterHor(i, false);
                    }
                } else if (player.GetAxis("UIVertical") > 0.3f) {
                    if (TimeControl(i)) {
                        TryHighlightCharacterVer(i, false);
                    }
                } else if (player.GetAxis("UIVertical") < -0.3f) {
                    if (TimeControl(i)) {
                        TryHighlightCharacterVer(i, true);
                    }
                } else if (player.GetButtonDown("UISubmit") && TimeControl(i)) {
                    TryPickCharacter(i, highlightCharacters[i]);
                }
            }
        }

        // Local mode finishes on its own 0.3 s after the last slot picks. EndSelection clears
        // isRunning before its first wait, so later frames return early and do not start it again.
        if (isNetwork)
            return;
        //Auto submit
        if (IsReady)
            StartCoroutine(EndSelection(0.3f));
    }

    /// <summary>
    /// Solo play maps every slot to the aliased index 2; otherwise the slot is its own panel index.
    /// </summary>
    private int GetRealIndex(int index) {
        return GameManager.GetManager<LogicManager>().localTeamSize == 1 ? 2 : index;
    }

    /// <summary>
    /// Linear search returning the first matching item. A character no item holds yields 0.
    /// </summary>
    private int GetIndexByCharacter(Character character) {
        int inx = 0;
        for (int i = 0; i < pickList.Length; i++)
            if (pickList[i].character == character) {
                inx = i;
                break;
            }
        return inx;
    }

    /// <summary>
    /// Tints each item's pose image in all three pose lists, plus the item's spines: white when
    /// unlocked, dark grey when locked. Each pose list needs an entry for every pick item.
    /// </summary>
    private void UpdateUnlockView() {
        DataManager dataManager = GameManager.GetManager<DataManager>();
        for (int i = 0; i < pickList.Length; i++) {
            bool isUnlock = dataManager.IsCharacterUnlock(pickList[i].character);

            foreach (List<GameObject> o in poses)
                o[i].GetComponent<Image>().color = isUnlock ? new Color(1, 1, 1) : new Color(0.1f, 0.1f, 0.1f);
            pickList[i].SetValue(isUnlock);
        }
    }

    /// <summary>
    /// While any considered highlight is locked with a positive price, shows the Core counter and
    /// collapses the title; otherwise restores the title and hides the counter. In network mode
    /// only slot 0, the local player, counts. Prices of zero or below, such as -1 and -2, never
    /// show the counter.
    /// </summary>
    private void UpdateCoreCouterView() {
        // Killing the running tween keeps two scale tweens from competing over titleObj.
        if (titleTween != null) titleTween.Kill();

        DataManager dataManager = GameManager.GetManager<DataManager>();
        for (int i = 0; i < highlightCharacters.Length; i++) {
            if (isNetwork && i > 0) break;

            Character character = highlightCharacters[i];
            if (character != Character.unknown) {
                bool isUnlock = dataManager.IsCharacterUnlock(character);
                PlayerDefine define = dataManager.config.Player.Find(x => x.Character == character);
                if (!isUnlock && define.UnlockPrice > 0) {
                    GameManager.GetManager<UIManager>().FruitCoreShow("UIPlayerSelect");
                    titleTween = titleObj.DOScale(Vector3.zero, 0.1f).SetEase(Ease.OutElastic);
                    return;
                }
            }
        }
        titleTween = titleObj.DOScale(Vector3.one, 0.1f).SetEase(Ease.OutElastic);

        GameManager.GetManager<UIManager>().FruitCoreHide("UIPlayerSelect");
    }

    /// <summary>
    /// With several local players, hover goes to the first slot without a pick whose controllers
    /// include the mouse, and is ignored if there is none. Solo play always uses slot 0.
    /// </summary>
    public void OnMouseEnter(int index) {
        LogicManager logic = GameManager.GetManager<LogicManager>();
        int playerId = -1;
        if (logic.localTeamSize > 1) {
            for (int i = 0; i < chosenCharacters.Length; i++)
                if (chosenCharacters[i] == Character.unknown && ReInput.players.GetPlayer(i).controllers.hasMouse) {
                    playerId = i;
                    break;
                }
            if (playerId == -1)
                return;
        } else
            playerId = 0;
        TryHighlightCharacter(playerId, pickList[index].character);
    }

    /// <summary>
    /// Steps one item left or right, wrapping, until an item accepts the highlight, so items
    /// highlighted by another slot are skipped. Adding pickList.Length keeps the sum non-negative
    /// before the modulo: with 10 items, moving back from 0 gives (0 - 1 + 10) % 10 = 9.
    /// </summary>
    private void TryHighlightCharacterHor(int playerId, bool isNext) {
        Character character = highlightCharacters[playerId];
        int index = GetIndexByCharacter(character);
        do {
            index += (isNext ? 1 : (-1)) + pickList.Length;
            index %= pickList.Length;
        } while (!TryHighlightCharacter(playerId, pickList[index].character));
    }

    /// <summary>
    /// Moves three items at a time with wrap-around, with two exceptions: forward from item 0 jumps
    /// to 4, and back from item 3 lands on pickList.Length - 1. Unlike the horizontal move it tries
    /// once and stays put if the target is taken.
    /// </summary>
    private void TryHighlightCharacterVer(int playerId, bool isNext) {
        Character character = highlightCharacters[playerId];
        int index = GetIndexByCharacter(character);
        if ((index == 0 && isNext) || (index == 3 && !isNext))
            index += (isNext ? 4 : (-4)) + pickList.Length;
        else
            index += (isNext ? 3 : (-3)) + pickList.Length;
        index %= pickList.Length;
        if (index >= 0 && index < pickList.Length) {
            TryHighlightCharacter(playerId, pickList[index].character);
        }
    }

    /// <summary>
    /// Refuses unknown, and any character already highlighted by any slot, including this slot's
    /// current one; returns true otherwise. In network mode, true means the request was sent with
    /// this slot's current pick, not that it was applied. The change comes back through
    /// OnPlayerChange.
    /// </summary>
    private bool TryHighlightCharacter(int playerId, Character character) {
        if (character == Character.unknown) {
            return false;
        }
        bool highlightOthers = false;
        foreach (Character c in highlightCharacters) {
            if (c == character) {
                highlightOthers = true;
                break;
            }
        }
        if (!highlightOthers) {
            if (isNetwork)
                UILANGameNetworkReceiver.Instance.CmdSelectCharacter(NetworkServer.active, character, chosenCharacters[playerId]);
            else
                CertainHighlightCharacter(playerId, character);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Clears the old item, marks the new one and moves the slot's selector. On a client the
    /// mirrored index is used, so outline and selector follow the server's player order. The detail
    /// panel is filled only for local slots or network slot 0, then the Core counter is refreshed.
    /// </summary>
    private void CertainHighlightCharacter(int playerId, Character character, bool playSound = true) {
        if (highlightCharacters[playerId] != Character.unknown) {
            int lastIndex = GetIndexByCharacter(highlightCharacters[playerId]);
            pickList[lastIndex].CancelHighlight();
        }
        int index = GetIndexByCharacter(character);
        highlightCharacters[playerId] = character;
        pickList[index].Highlight(isClient ? 1 - playerId : playerId);
        selectors[isClient ? 1 - playerId : playerId].SetTarget(pickList[index].transform);

        if (!isNetwork || playerId == 0) {
            bool isUnlock = GameManager.GetManager<DataManager>().IsCharacterUnlock(character);
            prompts[GetRealIndex(playerId)].SetValue(!isUnlock, character);
            // Name and title are hidden for locked characters only when several local players
            // share the screen.
            bool textVisiable = GameManager.GetManager<LogicManager>().localTeamSize == 1 || isUnlock;
            nameTerms[GetRealIndex(playerId)].gameObject.SetActive(textVisiable);
            titleTerms[GetRealIndex(playerId)].gameObject.SetActive(textVisiable);

            // Shows only the pose at the item's index. An item beyond the pose list leaves every
            // pose hidden.
            List<GameObject> pose = poses[GetRealIndex(playerId)];
            foreach (GameObject p in pose)
                p.SetActive(false);
            if (index < pose.Count)
                pose[index].SetActive(true);

            PlayerObject po = pickList[index].npc.GetComponent<PlayerObject>();
            if (po.weapon != null) {
                weapons[GetRealIndex(playerId)].sprite = po.weapon.GetComponent<SpriteRenderer>().sprite;
                weapons[GetRealIndex(playerId)].SetNativeSize();
                // player_tokoroa's weapon sprite is turned -90 degrees; all others stay upright.
                weapons[GetRealIndex(playerId)].transform.rotation = Quaternion.Euler(0, 0, character == Character.player_tokoroa ? -90 : 0);
            }
            if (po.gadget != null) {
                gadgets[GetRealIndex(playerId)].sprite = po.gadget.GetComponent<SpriteRenderer>().sprite;
                gadgets[GetRealIndex(playerId)].SetNativeSize();
            }
            // Localization terms are built from the object's key plus the _name, _title and
            // _feature suffixes.
            nameTerms[GetRealIndex(playerId)].Term = po.key + "_name";
            titleTerms[GetRealIndex(playerId)].Term = po.key + "_title";
            featureTerms[GetRealIndex(playerId)].Term = po.key + "_feature";

            // Bars fill in quarters: the base 0.25 is multiplied per character. For example,
            // player_alpha gets hp 0.25 * 4 = 1.0 and sp 0.25 * 3 = 0.75. Characters not listed
            // keep 0.25 for both.
            float hp = 0.25f;
            float sp = 0.25f;
            switch (character) {
                case Character.player_alpha:
                    hp *= 4;
                    sp *= 3;
                    break;
                case Character.player_ponpon: hp *= 2; sp *= 2; break;
                case Character.player_tokoroa:
                    hp *= 3;
                    sp *= 4;
                    break;
                case Character.player_emy: hp *= 3; sp *= 2; break;
                case Character.player_pandaa:
                    hp *= 4;
                    sp *= 2;
                    break;
                case Character.player_appleMan:
                    hp *= 2;
                    sp *= 3;
                    break;
                case Character.player_hunter: hp *= 3; sp *= 2; break;
                case Character.player_mirai: hp *= 2; sp *= 2; break;
                case Character.player_boborot: hp *= 3; sp *= 2; break;
                case Character.player_lily:
                    hp *= 3;
                    sp *= 2;
                    break;
            }

            hps[GetRealIndex(playerId)].fillAmount = hp;
            sps[GetRealIndex(playerId)].fillAmount = sp;
        }
        if (playSound) {
            SFXManager.SharedInstance.PlayGlobalSound(GlobalConstant.KeySoundHighlight);
        }
        UpdateCoreCouterView();
    }

    /// <summary>
    /// A click picks the item for the first slot whose controllers include the mouse, or for slot 0
    /// in solo play. The highlighted check comes first because TryHighlightCharacter refuses the
    /// slot's own current highlight, so clicking the already-highlighted item still picks it.
    /// </summary>
    public void OnMouseDown(int index) {
        LogicManager logic = GameManager.GetManager<LogicManager>();
        int playerId = -1;
        if (logic.localTeamSize > 1) {
            for (int i = 0; i < chosenCharacters.Length; i++)
                if (ReInput.players.GetPlayer(i).controllers.hasMouse) {
                    playerId = i;
                    break;
                }
            if (playerId == -1)
                return;
        } else
            playerId = 0;
        if (highlightCharacters[playerId] == pickList[index].character || TryHighlightCharacter(playerId, pickList[index].character))
            TryPickCharacter(playerId, pickList[index].character);
    }

    /// <summary>
    /// Refuses a character already picked by any slot. An unlocked character is picked, by command
    /// in network mode, where it is sent as both highlight and selection. A locked one with a
    /// positive price offers a purchase when Core suffices and shows the shortage notice otherwise.
    /// Locked characters priced at zero or below do nothing.
    /// </summary>
    private void TryPickCharacter(int playerIndex, Character character) {
        bool pickOthers = false;
        foreach (Character c in chosenCharacters) {
            if (c == character) {
                pickOthers = true;
                break;
            }
        }
        if (!pickOthers) {
            DataManager dataManager = GameManager.GetManager<DataManager>();
            if (dataManager.IsCharacterUnlock(character)) {
                if (isNetwork) {
                    UILANGameNetworkReceiver.Instance.CmdSelectCharacter(NetworkServer.active, character, character);
                } else
                    CertainPickCharacter(playerIndex, character);
            } else {
                UIManager uiManager = GameManager.GetManager<UIManager>();
                PlayerDefine define = dataManager.config.Player.Find(x => x.Character == character);
                if (define.UnlockPrice > 0) {
                    if (dataManager.Core >= define.UnlockPrice) {
                        // On confirmation the character is unlocked, its price deducted and tints
                        // refreshed. The highlight is reapplied so prompt, texts and counter
                        // update, but nothing is picked: a further submit is needed. Highlight
                        // index 0 opens the popup on its closing button.
                        uiManager.OpenPopupWindow("menu_label_confirmUnlockCharacter", null, () => {
                            dataManager.SetCharacterUnlock(character);
                            dataManager.Core -= define.UnlockPrice;
                            UpdateUnlockView();
                            CertainHighlightCharacter(playerIndex, character);
                        }, 0
                        );
                    } else {
                        uiManager.FruitCoreNotEnough();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Cancels the slot's existing pick first, so the check below returns only when the requested
    /// character is unknown, which leaves the slot cleared. Otherwise marks the item and records
    /// the pick. It sets Select (local slots and network slot 0 only), hides the slot's selector
    /// and plays the pick sound.
    /// </summary>
    private void CertainPickCharacter(int playerIndex, Character character) {
        CancelPickCharacter(playerIndex);
        if (chosenCharacters[playerIndex] == character)
            return;
        pickList[GetIndexByCharacter(character)].Pick();
        chosenCharacters[playerIndex] = character;

        if (!isNetwork || playerIndex == 0)
            selectionAnimators[GetRealIndex(playerIndex)].SetBool("Select", true);
        selectors[isClient ? 1 - playerIndex : playerIndex].gameObject.SetActive(false);

        SFXManager.SharedInstance.PlayGlobalSound(GlobalConstant.KeySoundPick);
    }

    /// <summary>
    /// Does nothing for a slot without a pick. Otherwise it reverses CertainPickCharacter, clearing
    /// Select for any slot and showing the selector again.
    /// </summary>
    private void CancelPickCharacter(int playerIndex) {
        if (chosenCharacters[playerIndex] == Character.unknown)
            return;
        pickList[GetIndexByCharacter(chosenCharacters[playerIndex])].CancelPick();
        chosenCharacters[playerIndex] = Character.unknown;

        selectionAnimators[GetRealIndex(playerIndex)].SetBool("Select", false);
        selectors[isClient ? 1 - playerIndex : playerIndex].gameObject.SetActive(true);
    }

    /// <summary>
    /// Stops input, plays the exit animation and deactivates the object once hideAnimation's length
    /// has passed.
    /// </summary>
    public void MenuOut() {
        isRunning = false;
        animator.SetBool("MenuOut", true);
        StartCoroutine(HideMenu());
    }

    private IEnumerator HideMenu() {
        yield return new WaitForSeconds(hideAnimation.length);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Rechecks readiness, so callers such as the confirm button can start it at any time.
    /// isRunning is cleared before the wait. The finish event then carries chosenCharacters itself,
    /// the same array object rather than a copy.
    /// </summary>
    private IEnumerator EndSelection(float delay = 0) {
        if (!IsReady)
            yield break;

        isRunning = false;
        yield return new WaitForSeconds(delay);
        gameObject.SetActive(false);

        PlayerSelectionFinishEvent e = new PlayerSelectionFinishEvent(chosenCharacters);
        EventDispatcher.Instance.Raise(e);
    }

    /// <summary>
    /// Per-slot input throttle shared by cancel, moves and picks. A step is accepted only when more
    /// than 0.2 s have passed since this slot's last accepted one, and its time is recorded. After
    /// a step at 1.0 s, a check at 1.15 s fails and one at 1.25 s passes.
    /// </summary>
    protected bool TimeControl(int playerId) {
        if (Time.time - lastSteps[playerId] > .2f) {
            lastSteps[playerId] = Time.time;
            return true;
        }
        return false;
    }
}

public class PlayerSelectionStartEvent : Event {
}

/// <summary>
/// Raised by EndSelection with one character per slot, in slot order.
/// </summary>
public class PlayerSelectionFinishEvent : Event {
    public Character[] chosenCharacters;

    public PlayerSelectionFinishEvent(Character[] chosenCharacters) {
        this.chosenCharacters = chosenCharacters;
    }
}

/// <summary>
/// Raised when a local slot with no pick cancels, right after MenuOut starts.
/// </summary>
public class PlayerSelectionCancelEvent : Event {
}
