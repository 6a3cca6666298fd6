/*
 * Extends Mirror's NetworkManager with a static Instance, readiness and single-player checks,
 * connection events and custom spawning. Each connect or disconnect override first runs the base
 * behaviour and then raises the matching event. When LogicManager reports that the game is
 * prepared, a disconnect also opens a message window whose callback returns to the basement. On
 * client start, each poolDatas prefab that has a NetworkIdentity is registered with spawn and
 * unspawn handlers. These handlers activate from the pool, take out from the pool, or instantiate
 * and destroy, depending on the entry's spawnType.
 */
using System;
using System.Collections.Generic;
using Mirror;
using UnityEngine;
using NorbeVex;

public class JRNetworkManager : NetworkManager
{
    // 网络版本号，根据主客机版本检查是否正确进行连机
    public static readonly string NETWORK_VERSION = "3.1.2";

    // 可动态生成的网络对象
    public List<PoolData> poolDatas;
    /// <summary>
    /// Maps each prefab asset id to its pool entry; it is rebuilt on every client start and read by
    /// both spawn handlers.
    /// </summary>
    private Dictionary<Guid, PoolData> prefabData;

    // 用以让预控制 CS 后续处理的一些连机 event
    public event Action<NetworkConnection> OnServerConnectEvent;
    public event Action<NetworkConnection> OnServerDisconnectEvent;
    public event Action<NetworkConnection> OnClientConnectEvent;
    public event Action<NetworkConnection> OnClientDisconnectEvent;

    // 提供一个简易手段索引到唯一的 JRNetworkManager 对象
    public static JRNetworkManager Instance { get; private set; }

    // 供 Network Logic Manager 做连机完成判定的接口
    public bool IsClientsReady {
        // True when no server is active, or when every server connection is ready and a
        // ClientManager exists; for example, a server with two connections where one is not ready
        // gives false.
        get {
            bool IsReady = true;
            foreach (NetworkConnectionToClient client in NetworkServer.connections.Values) {
                if (!client.isReady)
                    IsReady = false;
            }

            return !NetworkServer.active
                || IsReady && ClientManager.Instance != null;
        }
    }

    public bool IsSinglePlayer {
        get {
            // True only on an active server with at most one connection, so a pure client always
            // gets false.
            return NetworkServer.active && NetworkServer.connections.Count <= 1;
        }
    }

    public override void Awake() {
        base.Awake();
        // Points to whichever manager ran Awake last.
        Instance = this;
    }

    public override void OnServerConnect(NetworkConnection conn) {
        base.OnServerConnect(conn);

        if (OnServerConnectEvent != null)
            OnServerConnectEvent(conn);
    }
    
    public override void OnServerDisconnect(NetworkConnection conn) {
        base.OnServerDisconnect(conn);

        if(OnServerDisconnectEvent != null) {
            OnServerDisconnectEvent(conn);
        }

        // 仅在游戏开始时才发起脱机
        if(GameManager.GetManager<LogicManager>().IsGamePrepair() == false) {
            return;
        }

        // Offline is passed as a callback, so the return to the basement happens through the
        // message window rather than straight away.
        GameManager.GetManager<UIManager>().OpenMessageWindow("menu_label_network_onDisconnect", null, () => {
            Offline();
        });
    }

    public override void OnClientConnect(NetworkConnection conn) {
        base.OnClientConnect(conn);

        if(OnClientConnectEvent != null) {
            OnClientConnectEvent(conn);
        }
    }

    public override void OnClientDisconnect(NetworkConnection conn) {
        base.OnClientDisconnect(conn);

        if(OnClientDisconnectEvent != null) {
            OnClientDisconnectEvent(conn);
        }

        // 仅在游戏开始时才发起脱机
        if(GameManager.GetManager<LogicManager>().IsGamePrepair() == false) {
            return;
        }

        GameManager.GetManager<UIManager>().OpenMessageWindow("menu_label_network_onDisconnect", null, () => {
            Offline();
        });
    }

    private void Offline() {
        GameManager.GetManager<LogicManager>().BackToBasement();
    }

    public override void OnStartClient()
    {
        base.OnStartClient();
        // Runs on every client start, so the registry and spawn handlers are set up again each
        // time.
        RegistPool();
    }

    private void RegistPool() {
        prefabData = new Dictionary<Guid, PoolData>();
        foreach(PoolData p in poolDatas) {
            // 系统内部的跳过
            if (p.prefabName == "ClientManager") {
                continue;
            }

            if(p.prefab == null) {
                Debug.LogWarning("预制丢失：" + p.prefabName);
                continue;
            }

            NetworkIdentity nid = p.prefab.GetComponent<NetworkIdentity>();
            if(nid == null) {
                Debug.LogWarning("NetworkIdentity丢失：" + p.prefabName);
                continue;
            }

            Guid id = nid.assetId;
            // Add throws on a repeated asset id, for example when two entries use the same prefab.
            prefabData.Add(id, p);

            ClientScene.RegisterSpawnHandler(id, SpawnObject, UnSpawnObject);
        }
    }

    private GameObject SpawnObject(Vector3 position, Guid assetId) {
        // Throws KeyNotFoundException for an asset id that RegistPool skipped or never saw.
        PoolData prefabModelData = prefabData[assetId];
        GameObject go = null;

        switch (prefabModelData.spawnType) {
            case SpawnType.Active:
                go = PoolManager.SharedInstance.GetEntity(prefabModelData.prefab, 1);
                break;
            case SpawnType.TakeOut:
                go = PoolManager.SharedInstance.TakeOutEntity(prefabModelData.prefab, 1);
                break;
            case SpawnType.Instantiate:
                go = Instantiate(prefabModelData.prefab);
                break;
        }

        go.transform.position = position;
        return go;
    }

    private void UnSpawnObject(GameObject spawned) {
        // Uses the same spawnType as SpawnObject, so each object is disposed of the same way it
        // was obtained.
        Guid id = spawned.GetComponent<NetworkIdentity>().assetId;
        PoolData prefabModelData = prefabData[id];

        switch (prefabModelData.spawnType) {
            case SpawnType.Active:
                spawned.SetActive(false);
                break;
            case SpawnType.TakeOut:
                PoolManager.SharedInstance.PutBackEntity(spawned);
                break;
            case SpawnType.Instantiate:
                Destroy(spawned);
                break;
        }
    }
}
