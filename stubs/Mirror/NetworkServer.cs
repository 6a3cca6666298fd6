// Stand-in for Mirror (networking): working host-mode replacement. NetworkServer, NetworkClient and
// ClientScene for one host process: the server and its own client share every spawned object, so
// spawning runs OnStartServer and then (once the local connection is ready) OnStartClient at once.
// There is no transport: no remote connection ever exists.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Mirror
{
    /// <summary>Clears the static state of the stand-in when the engine host resets.</summary>
    internal static class MirrorStatics
    {
        static MirrorStatics()
        {
            EngineHost.AfterReset += ResetAll;
        }

        internal static void Hook()
        {
        }

        static void ResetAll()
        {
            NetworkServer.ResetStatics();
            NetworkClient.ResetStatics();
            ClientScene.ResetStatics();
            NetworkManager.ResetStatics();
        }
    }

    public delegate GameObject SpawnDelegate(Vector3 position, Guid assetId);

    public delegate void UnSpawnDelegate(GameObject spawned);

    public static class NetworkServer
    {
        static uint nextNetId = 1;

        internal static readonly Dictionary<uint, NetworkIdentity> spawned = new Dictionary<uint, NetworkIdentity>();

        public static readonly Dictionary<int, NetworkConnectionToClient> connections = new Dictionary<int, NetworkConnectionToClient>();

        public static bool active { get; private set; }

        public static NetworkConnectionToClient localConnection { get; private set; }

        internal static int maxConnections;

        static NetworkServer()
        {
            MirrorStatics.Hook();
        }

        internal static void ResetStatics()
        {
            active = false;
            localConnection = null;
            connections.Clear();
            spawned.Clear();
            nextNetId = 1;
            maxConnections = 0;
        }

        internal static void Listen(int maxConns)
        {
            maxConnections = maxConns;
            connections.Clear();
            active = true;
        }

        internal static void SetLocalConnection(LocalConnectionToClient conn)
        {
            localConnection = conn;
            connections[conn.connectionId] = conn;
        }

        internal static void RemoveLocalConnection()
        {
            if (localConnection != null) connections.Remove(localConnection.connectionId);
            localConnection = null;
        }

        internal static List<NetworkIdentity> SpawnedSnapshot()
        {
            List<NetworkIdentity> list = new List<NetworkIdentity>(spawned.Values);
            list.Sort((a, b) => a.netId.CompareTo(b.netId));
            return list;
        }

        static bool HostClientReady
        {
            get { return NetworkClient.active && localConnection != null && localConnection.isReady; }
        }

        public static void Spawn(GameObject obj, NetworkConnection ownerConnection = null)
        {
            // Unlike Mirror, which logs an error and returns when the object has no
            // NetworkIdentity or the server is not active, this stub adds the component and spawns
            // even while NetworkServer.active is false.
            NetworkIdentity identity = obj.GetComponent<NetworkIdentity>();
            if (identity == null) identity = obj.AddComponent<NetworkIdentity>();
            if (identity.IsSpawned) return;

            identity.netId = nextNetId++;
            identity.everSpawned = true;
            identity.disposedByClient = false;
            NetworkConnectionToClient owner = ownerConnection as NetworkConnectionToClient;
            if (owner != null) identity.connectionToClient = owner;
            spawned[identity.netId] = identity;

            identity.serverStarted = true;
            identity.Invoke(b => b.OnStartServer(), "OnStartServer");
            if (identity.IsSpawned && HostClientReady) identity.StartClient();
        }

        public static void UnSpawn(GameObject obj)
        {
            if (obj == null) return;
            NetworkIdentity identity = obj.GetComponent<NetworkIdentity>();
            if (identity == null || !identity.IsSpawned) return;
            DestroySpawned(identity);
        }

        // Stop callbacks and removal from the spawned set (the object itself stays).
        internal static void DestroySpawned(NetworkIdentity identity)
        {
            uint id = identity.netId;
            NetworkIdentity known;
            if (!spawned.TryGetValue(id, out known) || !ReferenceEquals(known, identity)) return;
            identity.StopClient();
            identity.StopServer();
            spawned.Remove(id);
            identity.ResetState();
        }

        public static bool AddPlayerForConnection(NetworkConnection conn, GameObject player)
        {
            NetworkConnectionToClient client = (NetworkConnectionToClient)conn;
            NetworkIdentity identity = player.GetComponent<NetworkIdentity>();
            // Unlike Mirror, which logs an error and returns false for a player without a
            // NetworkIdentity or for a connection that already has a player, this stub adds the
            // component and points the connection at the new player.
            if (identity == null) identity = player.AddComponent<NetworkIdentity>();
            client.identity = identity;
            identity.connectionToClient = client;
            if (client is LocalConnectionToClient) ClientScene.localPlayer = identity;
            SetClientReady(client);
            Spawn(player, client);
            return true;
        }

        public static void SetClientReady(NetworkConnection conn)
        {
            conn.isReady = true;
            if (!(conn is LocalConnectionToClient) || !NetworkClient.active) return;
            // The host's client sees every object spawned so far.
            foreach (NetworkIdentity identity in SpawnedSnapshot())
            {
                if (identity != null && identity.IsSpawned) identity.StartClient();
            }
        }

        public static void SetAllClientsNotReady()
        {
            foreach (NetworkConnectionToClient conn in connections.Values) conn.isReady = false;
            if (localConnection != null) ClientScene.ready = false;
        }

        /// <summary>Spawns the networked objects living in the loaded scenes that were never spawned
        /// (Mirror's scene objects).</summary>
        internal static void SpawnObjects()
        {
            if (!active) return;
            foreach (NetworkIdentity identity in UnityEngine.Object.FindObjectsOfType<NetworkIdentity>())
            {
                if (identity == null || identity.IsSpawned || identity.everSpawned) continue;
                identity.sceneObject = true;
                Spawn(identity.gameObject);
            }
        }

        /// <summary>Host client shutdown: OnStopClient on every object, then pooled objects go back
        /// through their unspawn handler and the others are destroyed (scene objects are kept).</summary>
        internal static void DestroyAllClientObjects()
        {
            foreach (NetworkIdentity identity in SpawnedSnapshot())
            {
                if (identity == null) continue;
                identity.StopClient();
                if (identity.sceneObject || identity.disposedByClient) continue;
                identity.disposedByClient = true;
                if (!ClientScene.InvokeUnSpawnHandler(identity.assetId, identity.gameObject))
                    UnityEngine.Object.Destroy(identity.gameObject);
            }
        }

        internal static void Shutdown()
        {
            foreach (NetworkConnectionToClient conn in new List<NetworkConnectionToClient>(connections.Values))
            {
                conn.isReady = false;
                // Mirror raises OnServerDisconnect for remote connections only, never for the host's own.
                if (!(conn is LocalConnectionToClient) && NetworkManager.singleton != null)
                    NetworkManager.singleton.OnServerDisconnect(conn);
            }
            connections.Clear();
            localConnection = null;
            foreach (NetworkIdentity identity in SpawnedSnapshot())
            {
                if (identity == null) continue;
                identity.StopClient();
                identity.StopServer();
                if (!identity.sceneObject && !identity.disposedByClient)
                    UnityEngine.Object.Destroy(identity.gameObject);
                identity.ResetState();
            }
            spawned.Clear();
            nextNetId = 1;
            active = false;
        }
    }

    public static class NetworkClient
    {
        public static bool active { get; internal set; }

        public static bool isConnected { get; internal set; }

        public static NetworkConnection connection { get; internal set; }

        public static bool isLocalClient { get { return connection is LocalConnectionToClient; } }

        static NetworkClient()
        {
            MirrorStatics.Hook();
        }

        internal static void ResetStatics()
        {
            active = false;
            isConnected = false;
            connection = null;
        }
    }

    public static class ClientScene
    {
        static readonly Dictionary<Guid, UnSpawnDelegate> unspawnHandlers = new Dictionary<Guid, UnSpawnDelegate>();

        public static NetworkIdentity localPlayer { get; internal set; }

        public static bool ready { get; internal set; }

        public static NetworkConnection readyConnection { get; private set; }

        static ClientScene()
        {
            MirrorStatics.Hook();
        }

        internal static void ResetStatics()
        {
            unspawnHandlers.Clear();
            localPlayer = null;
            ready = false;
            readyConnection = null;
        }

        /// <summary>The host never needs the spawn handler (server and client share the object);
        /// the unspawn handler puts objects back on shutdown.</summary>
        public static void RegisterSpawnHandler(Guid assetId, SpawnDelegate spawnHandler, UnSpawnDelegate unspawnHandler)
        {
            unspawnHandlers[assetId] = unspawnHandler;
        }

        internal static bool InvokeUnSpawnHandler(Guid assetId, GameObject obj)
        {
            UnSpawnDelegate handler;
            if (!unspawnHandlers.TryGetValue(assetId, out handler) || handler == null) return false;
            handler(obj);
            return true;
        }

        public static bool Ready(NetworkConnection conn)
        {
            // Unlike Mirror, which logs an error and returns false when a connection is already
            // ready, this stub replaces readyConnection.
            ready = true;
            readyConnection = conn;
            conn.isReady = true;
            // The ready message reaches the host's server at once.
            if (NetworkServer.active && conn is LocalConnectionToClient)
            {
                if (NetworkManager.singleton != null) NetworkManager.singleton.OnServerReady(conn);
                else NetworkServer.SetClientReady(conn);
            }
            return true;
        }

        public static bool AddPlayer()
        {
            // Unlike Mirror, which logs an error and returns false when there is no ready
            // connection, this stub returns true without adding a player unless the ready
            // connection is the host's own and the server is active.
            if (NetworkServer.active && readyConnection is LocalConnectionToClient && NetworkManager.singleton != null)
                NetworkManager.singleton.OnServerAddPlayer(readyConnection);
            return true;
        }

        internal static void Shutdown()
        {
            NetworkServer.DestroyAllClientObjects();
            unspawnHandlers.Clear();
            localPlayer = null;
            readyConnection = null;
            ready = false;
        }
    }
}
