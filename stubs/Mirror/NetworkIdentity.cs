// Stand-in for Mirror (networking): working host-mode replacement. NetworkIdentity: the netId, the
// owner connection and the server/client/authority state of one networked object, and the
// callbacks (OnStartServer, OnStartClient, ...) on its NetworkBehaviours.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace Mirror
{
    public sealed class NetworkIdentity : MonoBehaviour
    {
        // Mirror stores the prefab's asset GUID here (set by the editor). Prefabs rebuilt outside
        // Unity may leave it empty; then a stable id is derived from the object's name without
        // "(Clone)", so a prefab and its instances share one id and distinct prefabs differ.
        [SerializeField]
        string m_AssetId;

        [NonSerialized] uint m_NetId;
        [NonSerialized] internal bool serverStarted;
        [NonSerialized] internal bool clientStarted;
        [NonSerialized] internal bool everSpawned;
        [NonSerialized] internal bool sceneObject;
        [NonSerialized] internal bool disposedByClient;
        [NonSerialized] bool authority;
        [NonSerialized] NetworkConnectionToClient owner;

        public Guid assetId
        {
            get
            {
                Guid id;
                if (!string.IsNullOrEmpty(m_AssetId) && Guid.TryParse(m_AssetId, out id)) return id;
                return NameGuid(gameObject.name);
            }
            internal set { m_AssetId = value == Guid.Empty ? null : value.ToString("N"); }
        }

        public uint netId { get { return m_NetId; } internal set { m_NetId = value; } }

        internal bool IsSpawned { get { return m_NetId != 0; } }

        /// <summary>True once spawned on an active server; an object never spawned (a scene object)
        /// follows NetworkServer.active.</summary>
        public bool isServer
        {
            get { return IsSpawned ? serverStarted : !everSpawned && NetworkServer.active; }
        }

        public bool isLocalPlayer
        {
            get { return NetworkClient.active && ReferenceEquals(ClientScene.localPlayer, this); }
        }

        public bool hasAuthority { get { return authority; } }

        public NetworkConnectionToClient connectionToClient
        {
            get { return owner; }
            internal set { owner = value; }
        }

        public bool AssignClientAuthority(NetworkConnection conn)
        {
            owner = (NetworkConnectionToClient)conn;
            if (!IsSpawned || clientStarted) SetAuthority(conn is LocalConnectionToClient);
            return true;
        }

        internal void SetAuthority(bool value)
        {
            if (authority == value) return;
            authority = value;
            if (!IsSpawned || !clientStarted) return;
            if (value) Invoke(b => b.OnStartAuthority(), "OnStartAuthority");
            else Invoke(b => b.OnStopAuthority(), "OnStopAuthority");
        }

        // Host client side: runs once the local connection is ready (or at spawn when it already is).
        internal void StartClient()
        {
            if (!IsSpawned || clientStarted) return;
            clientStarted = true;
            if (owner is LocalConnectionToClient) SetAuthority(true);
            Invoke(b => b.OnStartClient(), "OnStartClient");
            if (isLocalPlayer) Invoke(b => b.OnStartLocalPlayer(), "OnStartLocalPlayer");
        }

        internal void StopClient()
        {
            if (!clientStarted) return;
            clientStarted = false;
            Invoke(b => b.OnStopClient(), "OnStopClient");
            if (authority)
            {
                authority = false;
                Invoke(b => b.OnStopAuthority(), "OnStopAuthority");
            }
        }

        internal void StopServer()
        {
            if (!serverStarted) return;
            serverStarted = false;
            Invoke(b => b.OnStopServer(), "OnStopServer");
        }

        /// <summary>Back to the unspawned state. A scene object counts as never spawned again.</summary>
        internal void ResetState()
        {
            if (owner != null && owner.identity == this) owner.identity = null;
            m_NetId = 0;
            serverStarted = false;
            clientStarted = false;
            authority = false;
            owner = null;
            disposedByClient = false;
            everSpawned = !sceneObject;
        }

        internal void Invoke(Action<NetworkBehaviour> callback, string what)
        {
            foreach (NetworkBehaviour behaviour in Behaviours())
            {
                try
                {
                    callback(behaviour);
                }
                catch (Exception e)
                {
                    Debug.LogError("Exception in " + what + " of " + behaviour.GetType().Name + " on " + gameObject.name + ": " + e);
                }
            }
        }

        List<NetworkBehaviour> Behaviours()
        {
            List<NetworkBehaviour> result = new List<NetworkBehaviour>();
            foreach (NetworkBehaviour behaviour in GetComponentsInChildren<NetworkBehaviour>(true))
            {
                if (behaviour != null && ReferenceEquals(behaviour.netIdentity, this)) result.Add(behaviour);
            }
            return result;
        }

        void OnDestroy()
        {
            // A spawned object destroyed by game code or a scene unload leaves the spawned set with
            // its stop callbacks, as NetworkServer.Destroy would do.
            if (IsSpawned) NetworkServer.DestroySpawned(this);
        }

        static Guid NameGuid(string name)
        {
            string baseName = (name ?? "").Replace("(Clone)", "").Trim();
            using (MD5 md5 = MD5.Create())
            {
                return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(baseName)));
            }
        }
    }
}
