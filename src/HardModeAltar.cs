/*
 * Altar NPC that turns on after the game has been beaten and lets players toggle hard-mode
 * modifiers on its stone men. The server pairs a fixed list of ten GameMode instances with
 * stoneMans by index. Load and unload callbacks from the stone men edit setModes. Each change goes
 * straight into LogicManager on the server and, serialized to base64 JSON, to clients through
 * RpcSetHardMode, which the host skips because it already applied the list. Stars, a multiplier
 * text and a door effect show how many modes are on. On a tent exit while the altar is active, a
 * one-time tip timeline is enabled on every client.
 */
using UnityEngine;
using NorbeVex;
using TMPro;
using Mirror;
using I2.Loc;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine.Playables;
using SimpleJSON;

/// <summary>
/// 困难模式的祭坛
/// 会触发困难模式
/// </summary>
public class HardModeAltar : NPC {
    /// <summary>
    /// Used by Say when the altar is active, with one line picked at random.
    /// </summary>
    [TermsPopup]
    public string[] activeConversationList;
    /// <summary>
    /// One line from here is shown when the last selected mode is unloaded.
    /// </summary>
    [TermsPopup]
    public string[] offConversationList;
    [TermsPopup]
    public string[] stopConversationList;
    [Space(10)]
    public Transform activeStoneman;
    public HardModeStoneMan[] stoneMans;
    public ParticleSystem fxFire;
    public GameObject[] starArray;
    public GameObject starPro;
    public TextMeshProUGUI starProNumText;
    public Animator animator;
    public TextMeshProUGUI numText;
    public GameObject tip;
    public ParticleSystem doorFX;
    public StoneGroup[] groups;
    private bool isActive;

    /// <summary>
    /// Runs on every client, including the host; the server side also calls ActiveFunction directly
    /// in UpdateActive.
    /// </summary>
    [ClientRpc]
    void RpcActive(bool isActive) {
        ActiveFunction(isActive);
    }

    void ActiveFunction(bool isActive) {
        activeStoneman.gameObject.SetActive(isActive);
        fxFire.gameObject.SetActive(isActive);
    }

    [ClientRpc]
    void RpcCrossFade(string key) {
        // The server already ran CrossFadeFunction itself, so the host's client copy returns
        // early.
        if (NetworkServer.active) return;
        CrossFadeFunction(key);
    }

    /// <summary>
    /// Hides all stone men, then activates and places every stone of the chosen group: "Three"
    /// selects group 0, "Six" group 1, "Ten" group 2, and any other key falls back to group 0.
    /// </summary>
    void CrossFadeFunction(string key) {
        foreach (var stoneMan in stoneMans) {
            stoneMan.gameObject.SetActive(false);
        }
        int index = 0;
        switch (key) {
            case "Three":
                index = 0;
                break;

            case "Six":
                index = 1;
                break;

            case "Ten":
                index = 2;
                break;
        }

        foreach (var item in groups[index].stoneList) {
            item.stone.SetActive(true);
            item.stone.transform.position = item.point.position;
        }
    }

    protected override void OnDestroy() {
        base.OnDestroy();
        NorbeVex.EventDispatcher.Instance.RemoveListener<ExitTentEvent>(OnExitTentEvent);
    }

    /// <summary>
    /// Acts only while the altar is active and only if the tip key is not yet set on the server;
    /// the Rpc then sets the key on each client and enables the tip timeline's director.
    /// </summary>
    void OnExitTentEvent(ExitTentEvent e) {
        if (!isActive) return;

        if (NorbeVexPlayerPrefs.GetBool(hardModeTipKey, false)) {
            return;
        }

        RpcOnExitTentEvent();
    }

    [ClientRpc]
    void RpcOnExitTentEvent() {
        NorbeVexPlayerPrefs.SetBool(hardModeTipKey, true);
        GetComponent<PlayableDirector>().enabled = true;
    }

    protected override void Init() {
        base.Init();
        // Only the server builds the altar state; clients receive it through the Rpc calls.
        if (NetworkServer.active == false) {
            return;
        }

        UpdateActive();
    }

    /// <summary>
    /// Refreshes again once all clients are ready so the Rpc calls in UpdateActive reach them.
    /// </summary>
    public override void OnStartServer() {
        base.OnStartServer();
        StartCoroutine(WaitToUpdateActive());
    }

    System.Collections.IEnumerator WaitToUpdateActive() {
        //因为键值对，务必延后一帧，不然JRNetworkManager的静态值还没初始化，会导致客户端不知道DataManager的值变更导致显示出错
        yield return new WaitUntil(() => JRNetworkManager.Instance.IsClientsReady);
        UpdateActive();
    }

    void UpdateActive() {
        // setModes starts empty here, and anything added while stone men are set up arrives
        // through OnLoadMode before SetHardMode pushes the final list.
        setModes.Clear();
        this.isActive = NorbeVex.GameManager.GetManager<DataManager>().PassGame;
        NorbeVex.EventDispatcher.Instance.AddListener<ExitTentEvent>(OnExitTentEvent);
        RpcActive(isActive);
        ActiveFunction(isActive);

        var data = NorbeVex.GameManager.GetManager<DataManager>();
        // Starts from the "Three" layout, and each stone-man index with a nonzero pass count
        // upgrades it: indices 6 and up give "Ten", 3 to 5 give "Six", and 0 to 2 leave it as is.
        // The loop runs upward, so the highest qualifying index wins; for example, counts at
        // indices 1 and 4 give "Six".
        RpcCrossFade("Three");
        CrossFadeFunction("Three");
        for (int i = 0; i < stoneMans.Length; i++) {
            if (data.GetPassGameCount(i) != 0) {
                if (i >= 6) {
                    RpcCrossFade("Ten");
                    CrossFadeFunction("Ten");
                } else if (i >= 3) {
                    RpcCrossFade("Six");
                    CrossFadeFunction("Six");
                }
            }
        }

        // Order matters: stoneMans[i] receives modes[i], so stoneMans can hold at most ten
        // entries.
        List<GameMode> modes = new List<GameMode>();
        modes.Add(new BoomGameMode());
        modes.Add(new DebuffWhenHurtGameMode());
        modes.Add(new FasterGameMode());
        modes.Add(new PoisonGameMode());
        modes.Add(new SimpleHpGameMode());
        modes.Add(new SineBulletGameMode());
        modes.Add(new SmallViewGameMode());
        modes.Add(new RefractionBulletGameMode());
        modes.Add(new HpUpGameMode());
        modes.Add(new MoneyGoneGameMode());

        var unlock = modes;
        var gainedMode = new List<GameMode>();
        gainedMode.AddRange(NorbeVex.GameManager.GetManager<LogicManager>().GetHardModes());
        // A stone man starts as already gained when LogicManager holds a mode with the same
        // ToString text and the stone man is active. That is why the cross-fade above, which
        // decides which stone men are shown, must run first.
        for (int i = 0; i < stoneMans.Length; i++) {
            bool isGet = false;
            for (int j = 0; j < gainedMode.Count; j++) {
                if (unlock[i].ToString() == gainedMode[j].ToString() && stoneMans[i].gameObject.activeInHierarchy) {
                    isGet = true;
                    break;
                }
            }
            stoneMans[i].SetUp(unlock[i], TryIncreaseDegree, OnLoadMode, OnUnloadMode, isGet);
        }

        SetHardMode(this.setModes);
        UpdateStarView();
    }

    public override void Say() {
        // Before the game is beaten the altar speaks like a plain NPC.
        if (isActive == false) {
            base.Say();
            return;
        }
        int index = UnityEngine.Random.Range(0, activeConversationList.Length);
        ShowBubble(activeConversationList[index]);
    }

    /// <summary>
    /// Always allows unlocking.
    /// </summary>
    bool TryIncreaseDegree() {
        bool canUnlock = true;
        return canUnlock;
    }

    void OnLoadMode(GameMode mode) {
        // A mode already in setModes is ignored, so a repeated load neither duplicates it nor
        // resends state.
        if (this.setModes.Contains(mode)) {
            return;
        }
        this.setModes.Add(mode);
        SetHardMode(this.setModes);
        UpdateStarView();
    }

    void OnUnloadMode(GameMode mode) {
        this.setModes.Remove(mode);
        SetHardMode(this.setModes);
        UpdateStarView();//show star
        // When the last mode is removed, the altar says a random line from offConversationList.
        if (this.setModes.Count == 0) {
            int index = UnityEngine.Random.Range(0, offConversationList.Length);
            ShowBubble(offConversationList[index]);
        }
    }

    void UpdateStarView() {
        RpcUpdateStarView(this.setModes.Count);
    }

    [ClientRpc]
    void RpcUpdateStarView(int modeCount) {
        // With more modes than star slots, all stars hide and starPro shows the count; otherwise
        // the first modeCount stars light and the rest turn off. With five slots, seven modes show
        // starPro "7", and three modes light stars 0 to 2.
        if (modeCount > starArray.Length) {
            starPro.SetActive(true);
            starProNumText.text = modeCount.ToString();
            for (int i = 0; i < starArray.Length; i++) {
                starArray[i].gameObject.SetActive(false);
            }
        } else {
            starPro.SetActive(false);
            for (int i = 0; i < modeCount; i++) {
                starArray[i].gameObject.SetActive(true);
            }
            for (int i = modeCount; i < starArray.Length; i++) {
                starArray[i].gameObject.SetActive(false);
            }
        }
        animator.SetInteger("ModeNum", modeCount);
        // Shows the multiplier with one decimal: three modes give 1 + 0.6, so "X1.6".
        numText.text = "X" + GetCoreUpgrade(modeCount).ToString("0.0");
        if (modeCount > 0) {
            doorFX.Play();
        } else {
            doorFX.Stop();
        }
    }

    void SetHardMode(List<GameMode> modes) {//match the client step.
        // Every call in this class passes setModes, so the list set on the server matches the list
        // serialized for clients.
        NorbeVex.GameManager.GetManager<LogicManager>().SetHardModes(setModes);

        string[] jsons = new string[modes.Count];
        for (int i = 0; i < modes.Count; i++) {
            jsons[i] = modes[i].Serialize().SaveToBinaryBase64();
        }
        RpcSetHardMode(jsons);
    }

    [ClientRpc]
    void RpcSetHardMode(string[] jsons) {
        // The host already set these modes on the server side, so only pure clients rebuild them
        // from the serialized list.
        if (NetworkServer.active) return;
        List<GameMode> modes = new List<GameMode>();
        foreach (var item in jsons) {
            var mode = GameMode.Deserialize(SimpleJSON.JSONNode.LoadFromBinaryBase64(item));
            modes.Add(mode);
        }
        NorbeVex.GameManager.GetManager<LogicManager>().SetHardModes(modes);
    }

    /// <summary>
    /// Each active mode adds 0.2 to a base of 1: no modes give 1.0, five give 2.0.
    /// </summary>
    public static float GetCoreUpgrade(int modeCount) {
        return 1 + modeCount * 0.2f;
    }

    /// <summary>
    /// Modes currently switched on at the altar; edited on the server through the load and unload
    /// callbacks.
    /// </summary>
    List<GameMode> setModes = new List<GameMode>();
    /// <summary>
    /// PlayerPrefs key that records the hard-mode tip as already shown.
    /// </summary>
    string hardModeTipKey = "HARDMODE_TIP";
}

/// <summary>
/// A stone object and the point it is moved to when its group is shown.
/// </summary>
[Serializable]
public class StonePos {
    public GameObject stone;
    public Transform point;
}

/// <summary>
/// One stone layout; groups 0, 1 and 2 are chosen by the keys "Three", "Six" and "Ten".
/// </summary>
[Serializable]
public class StoneGroup {
    public StonePos[] stoneList;
}
