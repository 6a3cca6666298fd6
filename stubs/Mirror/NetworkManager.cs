// Stand-in for Mirror (networking): working host-mode replacement. NetworkManager: starts and stops
// the host and runs the virtual callbacks in Mirror's order; changes scenes for the server. There is
// no transport: StartClient to any address fails the way a refused connection does (the client
// stays inactive and OnClientDisconnect is raised on the next frame).
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Mirror
{
    public class NetworkManager : MonoBehaviour
    {
        public bool dontDestroyOnLoad = true;
        public string networkAddress = "localhost";
        public int maxConnections = 4;
        public GameObject playerPrefab;
        public bool autoCreatePlayer = true;

        public static NetworkManager singleton { get; private set; }

        public static string networkSceneName { get; protected set; } = "";

        [NonSerialized] bool clientLoadedScene;
        [NonSerialized] bool clientStarted;
        [NonSerialized] bool sceneChangePending;
        [NonSerialized] bool sceneLoaded;
        [NonSerialized] NetworkConnectionToServer refusedConnection;
        [NonSerialized] int refusedAtFrame;

        static NetworkManager()
        {
            MirrorStatics.Hook();
        }

        internal static void ResetStatics()
        {
            singleton = null;
            networkSceneName = "";
        }

        public virtual void Awake()
        {
            InitializeSingleton();
        }

        public virtual void Start()
        {
        }

        public virtual void LateUpdate()
        {
            UpdateScene();
            UpdateRefusedClient();
        }

        void InitializeSingleton()
        {
            // Unlike Mirror, which keeps the first manager and destroys a later duplicate when
            // dontDestroyOnLoad is set, this stub makes whichever manager last ran Awake,
            // StartHost or StartClient the singleton.
            singleton = this;
            if (dontDestroyOnLoad) DontDestroyOnLoad(gameObject);
        }

        // ---- host ----

        public virtual void StartHost()
        {
            InitializeSingleton();
            refusedConnection = null;
            clientLoadedScene = false;

            NetworkServer.Listen(maxConnections);
            NetworkClient.active = true;
            OnStartServer();
            NetworkServer.SpawnObjects();
            OnStartHost();

            clientStarted = true;
            OnStartClient();
            LocalConnectionToClient conn = new LocalConnectionToClient();
            NetworkServer.SetLocalConnection(conn);
            NetworkClient.connection = conn;
            NetworkClient.isConnected = true;
            OnServerConnect(conn);
            OnClientConnect(conn);
        }

        public void StopHost()
        {
            OnStopHost();
            StopClient();
            StopServer();
        }

        public void StopServer()
        {
            if (!NetworkServer.active) return;
            // The host's client cannot outlive its server.
            if (NetworkClient.isLocalClient) StopClient();
            OnStopServer();
            NetworkServer.Shutdown();
            networkSceneName = "";
            EndSceneChange();
        }

        // ---- client ----

        public void StartClient(Uri uri)
        {
            if (uri != null) networkAddress = uri.Host;
            BeginClient(uri != null ? uri.ToString() : networkAddress);
        }

        void BeginClient(string target)
        {
            InitializeSingleton();
            clientLoadedScene = false;
            clientStarted = true;
            OnStartClient();
            Debug.LogWarning("NetworkManager: connection to " + target + " refused: this Mirror stand-in has no transport and only runs as a host.");
            refusedConnection = new NetworkConnectionToServer();
            refusedAtFrame = Time.frameCount;
        }

        void UpdateRefusedClient()
        {
            if (refusedConnection == null || Time.frameCount <= refusedAtFrame) return;
            NetworkConnectionToServer conn = refusedConnection;
            refusedConnection = null;
            OnClientDisconnect(conn);
        }

        public void StopClient()
        {
            refusedConnection = null;
            if (!clientStarted && !NetworkClient.active) return;
            clientStarted = false;
            OnStopClient();
            if (NetworkClient.isLocalClient)
            {
                ClientScene.Shutdown();
                NetworkServer.RemoveLocalConnection();
                NetworkClient.connection.isReady = false;
            }
            else
            {
                ClientScene.ResetStatics();
            }
            NetworkClient.ResetStatics();
            clientLoadedScene = false;
        }

        // ---- scenes ----

        public virtual void ServerChangeScene(string newSceneName)
        {
            NetworkServer.SetAllClientsNotReady();
            networkSceneName = newSceneName;
            OnServerChangeScene(newSceneName);
            sceneChangePending = true;
            sceneLoaded = false;
            SceneManager.sceneLoaded -= OnSceneLoaded;
            SceneManager.sceneLoaded += OnSceneLoaded;
            // Unlike Mirror, which rejects an empty scene name with an error and loads the scene
            // with LoadSceneAsync, this stub passes any name to the synchronous
            // SceneManager.LoadScene.
            SceneManager.LoadScene(newSceneName);
        }

        void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            if (sceneChangePending) sceneLoaded = true;
        }

        void EndSceneChange()
        {
            sceneChangePending = false;
            sceneLoaded = false;
            SceneManager.sceneLoaded -= OnSceneLoaded;
        }

        // Like Mirror, the change finishes in the manager's LateUpdate after the new scene is in.
        void UpdateScene()
        {
            if (!sceneChangePending || !sceneLoaded) return;
            EndSceneChange();
            if (NetworkClient.isConnected) clientLoadedScene = true;
            if (NetworkServer.active)
            {
                NetworkServer.SpawnObjects();
                OnServerSceneChanged(networkSceneName);
            }
            if (NetworkClient.isConnected && NetworkClient.connection != null)
                OnClientSceneChanged(NetworkClient.connection);
        }

        // ---- server callbacks ----

        public virtual void OnServerConnect(NetworkConnection conn)
        {
        }

        public virtual void OnServerDisconnect(NetworkConnection conn)
        {
            // Destroy what the connection owned (its player included).
            foreach (NetworkIdentity identity in NetworkServer.SpawnedSnapshot())
            {
                if (identity == null || identity.connectionToClient != conn) continue;
                GameObject go = identity.gameObject;
                NetworkServer.DestroySpawned(identity);
                Destroy(go);
            }
        }

        public virtual void OnServerReady(NetworkConnection conn)
        {
            NetworkServer.SetClientReady(conn);
        }

        public virtual void OnServerAddPlayer(NetworkConnection conn)
        {
            // Unlike Mirror's default, which places the player at a spawn point from
            // GetStartPosition when one exists, this stub always leaves the player at the prefab's
            // own position and rotation.
            GameObject player = Instantiate(playerPrefab);
            NetworkServer.AddPlayerForConnection(conn, player);
        }

        public virtual void OnServerChangeScene(string newSceneName)
        {
        }

        public virtual void OnServerSceneChanged(string sceneName)
        {
        }

        // ---- client callbacks ----

        public virtual void OnClientConnect(NetworkConnection conn)
        {
            if (clientLoadedScene) return;
            if (!ClientScene.ready) ClientScene.Ready(conn);
            if (autoCreatePlayer) ClientScene.AddPlayer();
        }

        public virtual void OnClientDisconnect(NetworkConnection conn)
        {
            conn.Disconnect();
            StopClient();
        }

        public virtual void OnClientSceneChanged(NetworkConnection conn)
        {
            if (!ClientScene.ready) ClientScene.Ready(conn);
            if (autoCreatePlayer && ClientScene.localPlayer == null) ClientScene.AddPlayer();
        }

        // ---- start / stop callbacks ----

        public virtual void OnStartServer()
        {
        }

        public virtual void OnStartHost()
        {
        }

        public virtual void OnStartClient()
        {
        }

        public virtual void OnStopServer()
        {
        }

        public virtual void OnStopHost()
        {
        }

        public virtual void OnStopClient()
        {
        }
    }
}
