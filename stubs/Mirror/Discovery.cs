// Stand-in for Mirror (networking): working host-mode replacement. Mirror.Discovery: LAN discovery
// needs UDP broadcast, which a stand-in must not do, so advertising does nothing and a search
// finds no server (OnServerFound is never raised).
using System;
using System.Net;
using UnityEngine;
using UnityEngine.Events;

namespace Mirror.Discovery
{
    public struct ServerRequest
    {
    }

    public struct ServerResponse
    {
        public IPEndPoint EndPoint { get; set; }
        public Uri uri;
        public long serverId;
    }

    [Serializable]
    public class ServerFoundUnityEvent : UnityEvent<ServerResponse>
    {
    }

    public abstract class NetworkDiscoveryBase<Request, Response> : MonoBehaviour
    {
        /// <summary>Answers discovery requests from the LAN; without a socket nobody asks.</summary>
        public void AdvertiseServer()
        {
        }

        /// <summary>Searches the LAN for servers; without a socket nothing is found.</summary>
        public void StartDiscovery()
        {
        }

        public void StopDiscovery()
        {
        }
    }

    public class NetworkDiscovery : NetworkDiscoveryBase<ServerRequest, ServerResponse>
    {
        public ServerFoundUnityEvent OnServerFound = new ServerFoundUnityEvent();
    }
}
