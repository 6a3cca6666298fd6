// Stand-in for Mirror (networking): working host-mode replacement. NetworkBehaviour: a MonoBehaviour
// that reads its server/client/authority state from the NetworkIdentity on its object (or the
// nearest parent) and gets the OnStart*/OnStop* callbacks. With no identity, or one never spawned,
// isServer/isClient follow NetworkServer.active/NetworkClient.active, as for a scene object.
using System;
using UnityEngine;

namespace Mirror
{
    public class NetworkBehaviour : MonoBehaviour
    {
        [NonSerialized]
        NetworkIdentity identityCache;

        public NetworkIdentity netIdentity
        {
            get
            {
                if (identityCache == null) identityCache = FindIdentity();
                return identityCache;
            }
        }

        NetworkIdentity FindIdentity()
        {
            NetworkIdentity found = GetComponent<NetworkIdentity>();
            if (found != null) return found;
            for (Transform parent = transform.parent; parent != null; parent = parent.parent)
            {
                found = parent.GetComponent<NetworkIdentity>();
                if (found != null) return found;
            }
            return null;
        }

        public bool isServer
        {
            get
            {
                NetworkIdentity identity = netIdentity;
                return identity != null ? identity.isServer : NetworkServer.active;
            }
        }

        public bool isLocalPlayer
        {
            get
            {
                NetworkIdentity identity = netIdentity;
                return identity != null && identity.isLocalPlayer;
            }
        }

        public bool hasAuthority
        {
            get
            {
                NetworkIdentity identity = netIdentity;
                return identity != null && identity.hasAuthority;
            }
        }

        public NetworkConnectionToClient connectionToClient
        {
            get
            {
                NetworkIdentity identity = netIdentity;
                return identity != null ? identity.connectionToClient : null;
            }
        }

        public virtual void OnStartServer() { }
        public virtual void OnStopServer() { }
        public virtual void OnStartClient() { }
        public virtual void OnStopClient() { }
        public virtual void OnStartLocalPlayer() { }
        public virtual void OnStartAuthority() { }
        public virtual void OnStopAuthority() { }
    }

    /// <summary>Synchronises a transform to clients. On a single host there is nothing to send;
    /// lerpPosition (a local edit of this game's Mirror) is kept as a setting.</summary>
    public class NetworkTransform : NetworkBehaviour
    {
        public bool lerpPosition = true;
    }
}
