/*
 * Runs the LAN lobby window. Init builds one status row per slot. SetupHost starts the host and
 * advertises it. Every player-list change from the receiver redraws the rows. Once two players are
 * in, the server can open character selection on all clients. When every slot holds a selected
 * character, the server creates the players and starts the game, exactly once per time the window
 * is enabled.
 */
using System;
using System.Collections.Generic;
using Mirror;
using Mirror.Discovery;
using NorbeVex;
using NorbeVex.Ingame;
using UnityEngine;
using UnityEngine.UI;

public class UILANHost : UIBase
{
    public event Action OnBack;

    public GameObject waitStartText;
    public Text ipText;

    public UILANGameNetworkReceiver networkReceiver;

    public RectTransform uiStatusPoint;
    public GameObject uiStatusPrefab;

    public SCButton startButton;
    public UnityEngine.UI.Button backButton;
    
    private List<UILANHostPlayerStatus> uiStatuses = new List<UILANHostPlayerStatus>();
    
    private NetworkDiscovery networkDiscovery;

    /// <summary>
    /// Slot count shared with the receiver and used as the server's connection limit.
    /// </summary>
    private int maxCount = 2;

    private bool hadStartSelectCharacter;
    private bool hadStartGame;

    public override void Init() {
        base.Init();
        
        startButton.OnClick += () => {
            startButton.SetHighlighted(true);
            OnUISubmit();
        };
        startButton.OnEnter += () => {
            startButton.SetHighlighted(true);
        };
        backButton.onClick.AddListener(() => OnUICancel());
        
        networkDiscovery = GetComponentInParent<NetworkDiscovery>();

        for (int i = 0; i < maxCount; i++) {
            UILANHostPlayerStatus status = Instantiate(uiStatusPrefab).GetComponent<UILANHostPlayerStatus>();
            status.transform.SetParent(uiStatusPoint);
            // After SetParent the new row is the last child, so moving it to childCount - 2 keeps
            // the previous last child at the end. With one trailing child, the first row goes to
            // index 0 and the second to index 1.
            status.transform.SetSiblingIndex(uiStatusPoint.transform.childCount - 2);
            status.transform.localScale = Vector3.one;
            status.Init(i);
            uiStatuses.Add(status);
        }
    }

    protected override void OnEnable() {
        base.OnEnable();
        networkReceiver.OnPlayerChange += OnPlayerChange;
        JRNetworkManager.Instance.OnClientDisconnectEvent += OnClientDisconnect;
        hadStartSelectCharacter = false;
        hadStartGame = false;
        // Draws the rows from the current list straight away instead of waiting for the next
        // change.
        OnPlayerChange();
        startButton.gameObject.SetActive(false);
        waitStartText.SetActive(true);
        ipText.gameObject.SetActive(false);
    }

    public void SetupHost() {
        startButton.gameObject.SetActive(true);
        waitStartText.SetActive(false);
        ipText.gameObject.SetActive(true);
        ipText.text = UILANGame.GetLocalIpCode();
        // These are set before StartHost so that the receiver builds its slots with the right
        // count when it starts on the server.
        NetworkManager.singleton.maxConnections = maxCount;
        networkReceiver.SetupHost(maxCount);
        NetworkManager.singleton.StartHost();
        networkDiscovery.AdvertiseServer();
    }

    protected override void OnDisable() {
        base.OnDisable();
        networkReceiver.OnPlayerChange -= OnPlayerChange;
        JRNetworkManager.Instance.OnClientDisconnectEvent -= OnClientDisconnect;
        networkDiscovery.StopDiscovery();
    }

    private void Update() {
        if (hadStartSelectCharacter) {
            // While selection is open, the player-select window is closed on every frame in which
            // fewer than two slots are occupied.
            if (!networkReceiver.IsReady) {
                GameManager.GetManager<UIManager>().CloseUIWindow(GlobalConstant.KeyUIPlayerSelect);
                return;
            }
        }
        else {
            startButton.SetDisable(!networkReceiver.IsReady);
        }
    }

    public override void OnUISubmit() {
        base.OnUISubmit();
        // Only the hosting side can start character selection.
        if (!NetworkServer.active) return;
        if (networkReceiver.IsReady) {
            startButton.Pressed();
            StartSelectCharacter();
        }
    }

    private void StartSelectCharacter() {
        hadStartSelectCharacter = true;
        networkReceiver.ResetCharacter();
        ClientManager.Instance.RpcOpenPlayerSelect();
    }

    public override void OnUICancel() {
        base.OnUICancel();
        GameManager.GetManager<UIManager>().CloseUIWindow(GlobalConstant.KeyUIPlayerSelect);
        gameObject.SetActive(false);
        OnBack?.Invoke();
    }

    private void OnPlayerChange() {
        SyncListPlayerStatus statuses = networkReceiver.playerStatuses;
        // Bounded by both counts, because on a client the synced list may not have arrived yet.
        for (int i = 0; i < uiStatuses.Count && i < statuses.Count; i++) {
            if (statuses[i].isReady) {
                uiStatuses[i].Setup(statuses[i].platform);
            }
            else {
                uiStatuses[i].Reset();
            }
        }
        // The Count check stops an empty list from counting as all chosen. Empty slots keep an
        // unknown selection, so the game cannot start until every slot is filled and has a chosen
        // character.
        if (!NetworkServer.active || statuses.Count == 0) return;
        bool allReady = true;
        foreach (PlayerStatus status in statuses) {
            if (status.selectCharacter == Character.unknown) {
                allReady = false;
            }
        }
        if (allReady) {
            OnStartGame();
        }
    }

    private void OnStartGame() {
        // Later list changes call this again, so the flag keeps players from being created twice.
        if (hadStartGame) return;
        hadStartGame = true;
        LogicManager logicManager = GameManager.GetManager<LogicManager>();
        SyncListPlayerStatus statuses = networkReceiver.playerStatuses;
        for (int i = 0; i < statuses.Count; i++) {
            // Player i is bound to connections[i], the same index as its slot.
            logicManager.CreatePlayer(i, statuses[i].selectCharacter, networkReceiver.connections[i]);
        }
        logicManager.PrepairGame();
        logicManager.RestartGame();
    }

    private void OnClientDisconnect(Mirror.NetworkConnection connection) {
        GameManager.GetManager<UIManager>().OpenMessageWindow("menu_label_network_onDisconnect", null, () => {
            OnUICancel();
        });
    }
}
