/*
 * Runs the LAN join menu: Mirror network discovery fills up to four room slots, and the player
 * either picks a discovered room or types an address on a second page, then starts a Mirror
 * client. Navigation moves a cursor index through the buttons list, which is rebuilt for each
 * page, while roomIndex separately tracks the chosen room. Once a join starts, further submits are
 * ignored until JRNetworkManager reports a connect, which closes the menu, or a disconnect, which
 * clears the list and shows an error.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Mirror.Discovery;
using NorbeVex;
using UnityEngine;
using UnityEngine.UI;

public class UILANJoin : UIBase
{
    public event Action OnBack;
    public event Action OnJoin;
    
    private NetworkDiscovery networkDiscovery;

    /// <summary>
    /// Slot i in roomInfos shows entry i here, and entries are unique by serverId; any servers
    /// beyond the fourth are kept but not shown.
    /// </summary>
    private List<ServerResponse> discoveredServers = new List<ServerResponse>();
    private List<UILANJoinRoomInfo> roomInfos = new List<UILANJoinRoomInfo>();
    private List<SCButton> buttons = new List<SCButton>();
    private int index;
    /// <summary>
    /// Index into discoveredServers and roomInfos, or -1 when no room is chosen; it is compared
    /// against button indices, which only works because the search page puts roomInfos first in
    /// buttons.
    /// </summary>
    private int roomIndex = -1;
    private bool tryJoining;
    private bool isIpPage;

    public GameObject searchPanel;
    public GameObject ipPanel;

    public GameObject roomButtonPoint;
    public GameObject roomButtonPrefab;
    public SCButton joinButton;
    public SCButton ipButton;
    public UILANJoinIPInput ipInput;
    public Button backButton;

    public override void Init() {
        base.Init();
        networkDiscovery = GetComponentInParent<NetworkDiscovery>();
        networkDiscovery.OnServerFound.AddListener(OnDiscoveredServer);
        backButton.onClick.AddListener(() => OnUICancel());
        
        for (int i = 0; i < 4; i++) {
            UILANJoinRoomInfo roomInfo = Instantiate(roomButtonPrefab, roomButtonPoint.transform).GetComponent<UILANJoinRoomInfo>();
            // A new slot is the last child, so moving it to childCount - 2 keeps the child that
            // was last before instantiation at the end.
            roomInfo.transform.SetSiblingIndex(roomButtonPoint.transform.childCount - 2);
            roomInfo.transform.localScale = Vector3.one;
            roomInfos.Add(roomInfo);
        }
        // This order is only used to attach handlers; the lambdas find their button's current
        // position by reference, so they keep working after OpenSearchPage and OpenIPPage reorder
        // the list.
        buttons.Add(joinButton);
        buttons.Add(ipButton);
        buttons.Add(ipInput);
        buttons.AddRange(roomInfos);
        for (int i = 0; i < buttons.Count; i++) {
            SCButton button = buttons[i];
            button.OnClick += () => {
                OnSelect(button);
                OnUISubmit();
            };
            button.OnEnter += () => {
                OnSelect(button);
            };
        }
    }
    
    protected override void OnEnable() {
        base.OnEnable();
        JRNetworkManager.Instance.OnClientConnectEvent += OnClientConnect;
        JRNetworkManager.Instance.OnClientDisconnectEvent += OnClientDisconnect;
        tryJoining = false;
        OpenSearchPage();
        networkDiscovery.StartDiscovery();
    }
    
    protected override void OnDisable() {
        base.OnDisable();
        JRNetworkManager.Instance.OnClientConnectEvent -= OnClientConnect;
        JRNetworkManager.Instance.OnClientDisconnectEvent -= OnClientDisconnect;
        networkDiscovery.StopDiscovery();
    }

    /// <summary>
    /// 連線頁面初始設定
    /// </summary>
    private void OpenSearchPage() {
        searchPanel.SetActive(true);
        ipPanel.SetActive(false);
        isIpPage = false;
        buttons.Clear();
        // Room slots take indices 0-3 so that a button index equals a room index, which
        // SelectRoom(index) and UpdateHighlight rely on.
        buttons.AddRange(roomInfos);
        buttons.Add(joinButton);
        buttons.Add(ipButton);
        ResearchRoom();
        OnSelect(joinButton);
    }

    /// <summary>
    /// IP輸入頁面初始設定
    /// </summary>
    private void OpenIPPage() {
        searchPanel.SetActive(false);
        ipPanel.SetActive(true);
        isIpPage = true;
        buttons.Clear();
        buttons.Add(ipInput);
        buttons.Add(joinButton);
        buttons.Add(ipButton);
        OnSelect(ipInput);
    }

    public void OnSelect(int newIndex) {
        // With a cursor at 0 on the IP page, moving up gives -1, which is clamped back to 0; the
        // list always holds at least three buttons.
        index = Mathf.Clamp(newIndex, 0, buttons.Count - 1);
        UpdateHighlight();
    }

    /// <summary>
    /// Does nothing when the button is not on the current page, such as the IP input while the
    /// search page is shown.
    /// </summary>
    private void OnSelect(SCButton button) {
        for (int i = 0; i < buttons.Count; i++) {
            if (buttons[i] == button) {
                OnSelect(i);
                break;
            }
        }
    }
    
    public void OnDiscoveredServer(ServerResponse info) {
        foreach (ServerResponse server in discoveredServers) {
            if (server.serverId == info.serverId) return;
        }
        discoveredServers.Add(info);
        UpdateRoomInfo();
        // Auto-selects the first room only if nothing is chosen yet and slot 0 reports IsReady.
        if (roomIndex == -1) SelectRoom(0);
    }

    private void UpdateRoomInfo() {
        for (int i = 0; i < roomInfos.Count; i++) {
            if (i < discoveredServers.Count) {
                roomInfos[i].SetupRoom(discoveredServers[i].EndPoint.Address.ToString());
            }
            else {
                roomInfos[i].ResetRoom();
            }
        }
        // After ResearchRoom empties the list, a roomIndex of 2 is at least 0, so the selection is
        // dropped to -1.
        if (roomIndex >= discoveredServers.Count) SelectRoom(-1);
    }

    private bool SelectRoom(int roomIndex) {
        // Refuses slots that are not ready, such as empty ones, and keeps the previous choice.
        if (roomIndex != -1 && !roomInfos[roomIndex].IsReady) return false;
        this.roomIndex = roomIndex;
        UpdateHighlight();
        return true;
    }

    private void UpdateHighlight() {
        for (int i = 0; i < buttons.Count; i++) {
            // On the search page with the cursor on joinButton (index 4) and room 1 chosen, both
            // buttons stay highlighted.
            buttons[i].SetHighlighted(i == index || (!isIpPage && i == roomIndex));
        }
    }

    public override void OnUISubmit() {
        base.OnUISubmit();
        if (tryJoining) return;
        if (TimeControl(true)) {
            SCButton button = buttons[index];
            if (button == joinButton) {
                OnJoinRoom();
            }
            else if (button == ipButton) {
                if (isIpPage) {
                    OpenSearchPage();
                }
                else {
                    OpenIPPage();
                }
                button.Pressed();
            }
            else if (!isIpPage && SelectRoom(index)) {
                OnSelect(joinButton);
            }
        }
    }

    public override void OnUICancel() {
        base.OnUICancel();
        gameObject.SetActive(false);
        OnBack?.Invoke();
    }

    public override void OnUIVertical(bool isPositive) {
        if (TimeControl(true)) {
            // Positive input moves the cursor up, toward lower indices.
            if (isPositive) {
                OnSelect(index - 1);
            }
            else {
                OnSelect(index + 1);
            }
        }
    }

    private void OnJoinRoom(){
        if (isIpPage) {
            // The entered text is converted with CodeToIp and checked before it is built into a
            // URI on fixed port 7777.
            if (IPAddress.TryParse(UILANGame.CodeToIp(ipInput.Text), out _)) {
                Uri uri = new Uri("tcp4://" + UILANGame.CodeToIp(ipInput.Text) + ":7777");
                Mirror.NetworkManager.singleton.StartClient(uri);
                buttons[index].Pressed();
                tryJoining = true;
            }
            else {
                GameManager.GetManager<UIManager>().OpenMessageWindow("menu_label_network_ipwrong", null, null);
            }
        }
        else {
            // With no room chosen, submitting join does nothing.
            if (roomIndex != -1) { // select room
                Mirror.NetworkManager.singleton.StartClient(discoveredServers[roomIndex].uri);
                buttons[index].Pressed();
                tryJoining = true;
            }
        }
    }

    private void OnClientConnect(Mirror.NetworkConnection connection) {
        tryJoining = false;
        gameObject.SetActive(false);
        OnJoin?.Invoke();
    }

    private void OnClientDisconnect(Mirror.NetworkConnection connection) {
        joinButton.Reset();
        tryJoining = false;
        // Discovery keeps running from OnEnable, so the cleared list fills again as servers
        // respond.
        ResearchRoom();
        GameManager.GetManager<UIManager>().OpenMessageWindow("menu_label_network_cantConnect", null, null);
    }

    private void ResearchRoom()
    {
        discoveredServers.Clear();
        UpdateRoomInfo();
    }
}
