// Stand-in for Mirror (networking): working host-mode replacement. Connections: the host has one
// local connection (id 0) that is both the server's connection to its own client and the client's
// connection to the server. A connection to another address never opens (there is no transport).
namespace Mirror
{
    public abstract class NetworkConnection
    {
        public const int LocalConnectionId = 0;

        public readonly int connectionId;

        public bool isReady;

        public NetworkIdentity identity { get; internal set; }

        protected NetworkConnection(int connectionId)
        {
            this.connectionId = connectionId;
        }

        public abstract void Disconnect();

        public override string ToString()
        {
            return "connection(" + connectionId + ")";
        }
    }

    public class NetworkConnectionToClient : NetworkConnection
    {
        internal NetworkConnectionToClient(int networkConnectionId) : base(networkConnectionId)
        {
        }

        public override void Disconnect()
        {
            isReady = false;
        }
    }

    public class NetworkConnectionToServer : NetworkConnection
    {
        public NetworkConnectionToServer() : base(LocalConnectionId)
        {
        }

        public override void Disconnect()
        {
            isReady = false;
        }
    }

    /// <summary>The host's own connection (id 0), used on both the server and the client side.</summary>
    internal sealed class LocalConnectionToClient : NetworkConnectionToClient
    {
        public LocalConnectionToClient() : base(LocalConnectionId)
        {
        }

        public override void Disconnect()
        {
            // The host's client leaves the ready state; the host itself keeps running until
            // StopHost/StopClient, as Mirror's local connection does.
            isReady = false;
            ClientScene.ready = false;
        }
    }
}
