/*
 * Tracks the players in a networked LAN lobby as a list of fixed slots kept in sync between server
 * and clients. When each client starts, it sends a command with its platform and network version.
 * The server either rejects a mismatched version or puts the sender's connection into the first
 * free slot. Character choices arrive the same way and overwrite that sender's slot. Server
 * disconnects clear the slot. Every slot change raises OnPlayerChange, which the lobby UI listens
 * to.
 */
using System;
using Mirror;
using Rewired;
using NorbeVex;
using UnityEngine;
using NorbeVex.Ingame;

public class UILANGameNetworkReceiver : NetworkBehaviour
{
    public static UILANGameNetworkReceiver Instance { get; protected set; }
    public event Action OnPlayerChange;

    /// <summary>
    /// One entry per slot. An entry with isReady false is an empty slot; an occupied slot has
    /// isReady true.
    /// </summary>
    public readonly SyncListPlayerStatus playerStatuses = new SyncListPlayerStatus();
    /// <summary>
    /// Server-side only. Index i holds the connection that owns slot i of playerStatuses, so both
    /// must be written together.
    /// </summary>
    public NetworkConnection[] connections;
    /// <summary>
    /// Slot count, which must be set through SetupHost before the host starts; while it is 0, no
    /// slots are created and no player can be added.
    /// </summary>
    private int maxCount;
    
    /// <summary>
    /// Counts occupied slots, not character choices; true from two players up, so with two slots
    /// both must be filled.
    /// </summary>
    public bool IsReady {
        get {
            int readyCount = 0;
            foreach (var player in playerStatuses) {
                if (player.isReady) {
                    readyCount++;
                }
            }
            return readyCount > 1;
        }
    }

    private void Start() {
        // Every add, set or clear on the list reaches PlayerChangeInvoke, on the server as well as
        // on synced clients.
        playerStatuses.Callback += PlayerChangeInvoke;
    }
    
    public override void OnStartServer() {
        JRNetworkManager.Instance.OnServerDisconnectEvent += OnServerDisconnect;
    }
    
    public override void OnStopServer() {
        JRNetworkManager.Instance.OnServerDisconnectEvent -= OnServerDisconnect;
    }

    public override void OnStartClient() {
        base.OnStartClient();
        Instance = this;
        // Only the server rebuilds the slots. With maxCount 2 this gives two empty
        // PlayerStatus(false) entries and a matching connections array of nulls.
        if (NetworkServer.active) {
            playerStatuses.Clear();
            for (int i = 0; i < maxCount; i++) {
                playerStatuses.Add(new PlayerStatus(false));
            }
            connections = new NetworkConnection[maxCount];
        }
        // The host passes true here so that the server can tell its own connection apart from a
        // remote one.
        CmdSendConnection(NetworkServer.active, Application.platform, JRNetworkManager.NETWORK_VERSION);
    }

    public void SetupHost(int count) {
        maxCount = count;
    }
    
    public void ResetCharacter() {
        for (int i = 0; i < playerStatuses.Count; i++) {
            // Stops at the first occupied slot found, giving it a fresh status with an unknown
            // selection and a default highlight chosen from NetworkServer.active.
            if (playerStatuses[i].isReady) {
                playerStatuses[i] = new PlayerStatus(playerStatuses[i].platform, NetworkServer.active);
                break;
            }
        }
    }

    private void OnServerDisconnect(NetworkConnection connection) {
        RemovePlayer(connection);
    }
    
    [Command(ignoreAuthority = true)]
    public void CmdSendConnection(bool isServer, RuntimePlatform platform, string version) {
        NetworkConnection targetConnection = null;
        // The host's own connection is taken to be the one keyed 0. For a remote sender, the first
        // connection under any other key is used instead.
        foreach (var conn in NetworkServer.connections) {
            if (!isServer && conn.Value != NetworkServer.connections[0]) {
                targetConnection = conn.Value;
                break;
            } else if (isServer && conn.Value == NetworkServer.connections[0]) {
                targetConnection = conn.Value;
                break;
            }
        }
        // On a version mismatch the sender is told to disconnect and gets no slot.
        if (JRNetworkManager.NETWORK_VERSION != version) {
            TargetDisconnect(targetConnection);
            return;
        }
        AddPlayer(targetConnection, isServer, platform);
    }

    [TargetRpc]
    private void TargetDisconnect(NetworkConnection connection) {
        // The connection is closed only after the user closes the message window.
        GameManager.GetManager<UIManager>().OpenMessageWindow("menu_label_network_versionInconsistency", null, () => {
            connection.Disconnect();
        });
    }

    private void AddPlayer(NetworkConnection connection, bool isServer, RuntimePlatform platform) {
        for (int i = 0; i < playerStatuses.Count; i++) {
            // Fills the first empty slot; if every slot is taken, the player is silently not
            // added.
            if (!playerStatuses[i].isReady) {
                playerStatuses[i] = new PlayerStatus(platform, isServer);
                connections[i] = connection;
                break;
            }
        }
    }

    private void PlayerChangeInvoke(SyncList<PlayerStatus>.Operation op, int index, PlayerStatus oldItem, PlayerStatus newItem) {
        OnPlayerChange?.Invoke();
    }

    private void RemovePlayer(NetworkConnection connection) {
        for (int i = 0; i < connections.Length; i++) {
            if (connections[i] == connection) {
                // Guards against a connections array longer than the synced list.
                if (i >= playerStatuses.Count) break;
                playerStatuses[i] = new PlayerStatus(false);
                connections[i] = null;
                break;
            }
        }
    }

    [Command(ignoreAuthority = true)]
    public void CmdSelectCharacter(bool isServer, Character highlight, Character select) {
        foreach (var conn in NetworkServer.connections) {
            if (!isServer && conn.Value != NetworkServer.connections[0]) {
                SelectCharacter(conn.Value, highlight, select);
                break;
            } else if (isServer && conn.Value == NetworkServer.connections[0]) {
                SelectCharacter(conn.Value, highlight, select);
                break;
            }
        }
    }

    private void SelectCharacter(NetworkConnection connection, Character highlightCharacter, Character selectCharacter) {
        for (int i = 0; i < connections.Length; i++) {
            if (connections[i] == connection) {
                // Keeps the ready flag and platform and replaces only the two character fields,
                // which fires the change callback again.
                playerStatuses[i] = new PlayerStatus(playerStatuses[i].isReady, playerStatuses[i].platform, highlightCharacter, selectCharacter);
                break;
            }
        }
    }
}
[Serializable]
public struct PlayerStatus {
    public bool isReady;
    public RuntimePlatform platform;
    public Character highlightCharacter;
    public Character selectCharacter;

    public PlayerStatus(bool isReady) {
        this.isReady = isReady;
        // Empty slots carry a placeholder platform and unknown characters. An unknown
        // selectCharacter is what keeps the lobby from starting the game.
        this.platform = RuntimePlatform.WindowsEditor;
        this.highlightCharacter = Character.unknown;
        this.selectCharacter = Character.unknown;
    }

    public PlayerStatus(RuntimePlatform platform, bool isServer) {
        isReady = true;
        this.platform = platform;
        // Starting highlight: bagDuck for the host and starry for a remote player.
        this.highlightCharacter = (isServer ? Character.bagDuck : Character.starry);
        this.selectCharacter = Character.unknown;
    }

    public PlayerStatus(bool isReady, RuntimePlatform platform, Character highlightCharacter, Character selectCharacter) {
        this.isReady = isReady;
        this.platform = platform;
        this.highlightCharacter = highlightCharacter;
        this.selectCharacter = selectCharacter;
    }
}

[Serializable]
public class SyncListPlayerStatus : SyncList<PlayerStatus> {
    /// <summary>
    /// The write order here (bool, then three Int32 values) must match the read order in
    /// DeserializeItem; C# evaluates the constructor arguments left to right, which keeps the two
    /// in step.
    /// </summary>
    protected override void SerializeItem(NetworkWriter writer, PlayerStatus item)
    {
        writer.WriteBoolean(item.isReady);
        writer.WriteInt32((int)item.platform);
        writer.WriteInt32((int)item.highlightCharacter);
        writer.WriteInt32((int)item.selectCharacter);
    }

    protected override PlayerStatus DeserializeItem(NetworkReader reader)
    {
        return new PlayerStatus(reader.ReadBoolean(), (RuntimePlatform)reader.ReadInt32(), (Character)reader.ReadInt32(), (Character)reader.ReadInt32());
    }
}
