// Stand-in for the engine's NetworkManager: starts and stops host, server and client in this one process, loads the
// online/offline scenes, spawns the player prefab as the local player, and holds the matchmaker.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Networking.Match;
using UnityEngine.Networking.Types;
using UnityEngine.SceneManagement;
namespace UnityEngine.Networking;

public class NetworkManager : MonoBehaviour
{
    public static NetworkManager singleton;
    public GameObject playerPrefab;
    public List<GameObject> spawnPrefabs = new();
    public bool autoCreatePlayer = true, dontDestroyOnLoad = true, isNetworkActive;
    public string onlineScene = "", offlineScene = "", networkAddress = "localhost", matchName = "default", matchHost = "mm.unet.unity3d.com";
    public int networkPort = 7777, matchPort = 443;
    public uint matchSize = 4;
    public NetworkMatch matchMaker;
    public MatchInfo matchInfo;
    public List<MatchInfoSnapshot> matches;
    public NetworkClient client;
    public LogFilter.FilterLevel logLevel { get => LogFilter.current; set => LogFilter.current = value; }
    public int numPlayers => NetworkServer.connections.Sum(c => c.playerControllers.Count);

    internal override void EngineAwake()
    {
        if (singleton != null && singleton != this) { Debug.Log("Multiple NetworkManagers detected in the scene. The duplicate NetworkManager will not be used."); Destroy(gameObject); return; }
        singleton = this;
        if (dontDestroyOnLoad) DontDestroyOnLoad(gameObject);
    }
    internal override void EngineDestroy() { if (singleton == this) singleton = null; }
    public bool IsClientConnected() => client != null && client.isConnected;
    bool SceneChange => !string.IsNullOrEmpty(onlineScene) && onlineScene != SceneManager.GetActiveScene().name;

    public bool StartServer() => StartServer(null);
    public bool StartServer(MatchInfo info)
    {
        if (info != null) matchInfo = info;
        NetworkServer.active = isNetworkActive = true;
        OnStartServer();
        // This always returns true here; UNet's StartServer returns false when the server can't
        // listen on networkPort.
        if (SceneChange) ServerChangeScene(onlineScene); else NetworkServer.SpawnObjects();
        return true;
    }
    // Server plus the local client: its connection is made at once, and once the online scene is loaded (if one is
    // set) the client is readied and the player prefab spawned as its local player.
    public NetworkClient StartHost() => StartHost(null);
    public NetworkClient StartHost(MatchInfo info)
    {
        OnStartHost();
        if (info != null) matchInfo = info;
        NetworkServer.active = isNetworkActive = true;
        OnStartServer();
        client = new NetworkClient { connection = new NetworkConnection { address = "localClient", isConnected = true } };
        NetworkClient.active = NetworkServer.localClientActive = true;
        NetworkServer.AddConnection(client.connection);
        OnStartClient(client);
        NetworkConnection conn = client.connection;
        OnServerConnect(conn);
        if (!SceneChange) { NetworkServer.SpawnObjects(); OnClientConnect(conn); }
        else SceneManager.Load(onlineScene, LoadSceneMode.Single, () => { OnServerSceneChanged(onlineScene); OnClientSceneChanged(conn); });
        return client;
    }
    // A client only: with no real server to reach, its connection stays pending.
    public NetworkClient StartClient() => StartClient(null);
    public NetworkClient StartClient(MatchInfo info)
    {
        if (info != null) matchInfo = info;
        client = new NetworkClient { connection = new NetworkConnection { address = networkAddress } };
        NetworkClient.active = isNetworkActive = true;
        OnStartClient(client);
        return client;
    }

    public void StopHost() { OnStopHost(); StopServer(); StopClient(); }
    public void StopServer()
    {
        if (!NetworkServer.active) return;
        OnStopServer();
        ClientScene.DestroyAllClientObjects();
        NetworkServer.Shutdown();
        StopMatchMaker();
        isNetworkActive = false;
        if (!string.IsNullOrEmpty(offlineScene)) ServerChangeScene(offlineScene);
    }
    public void StopClient()
    {
        OnStopClient();
        isNetworkActive = NetworkServer.localClientActive = false;
        client?.Disconnect();
        client?.Shutdown();
        client = null;
        StopMatchMaker();
        ClientScene.DestroyAllClientObjects();
        ClientScene.Reset();
        // The host's server half may have queued the same change already.
        if (!string.IsNullOrEmpty(offlineScene) && offlineScene != SceneManager.GetActiveScene().name && offlineScene != networkSceneName) SceneManager.LoadScene(offlineScene);
        networkSceneName = null;
    }
    public static string networkSceneName;
    public virtual void ServerChangeScene(string newSceneName) { networkSceneName = newSceneName; SceneManager.Load(newSceneName, LoadSceneMode.Single, () => OnServerSceneChanged(newSceneName)); }

    /// <summary>
    /// The matchmaker here takes no address from matchHost and matchPort; UNet sets the new
    /// NetworkMatch's base URI from them.
    /// </summary>
    public void StartMatchMaker() => matchMaker = gameObject.AddComponent<NetworkMatch>();
    // Leaves the current match at the matchmaker and drops the matchmaker.
    public void StopMatchMaker()
    {
        if (matchMaker != null && matchInfo != null && matchInfo.networkId != NetworkID.Invalid && matchInfo.nodeId != NodeID.Invalid)
            matchMaker.DropConnection(matchInfo.networkId, matchInfo.nodeId, matchInfo.domain, OnDropConnection);
        if (matchMaker != null) Destroy(matchMaker);
        matchMaker = null;
        matchInfo = null;
        matches = null;
    }
    /// <summary>
    /// The https flag is ignored here; UNet uses it to choose between http and https for the
    /// matchmaker address.
    /// </summary>
    public void SetMatchHost(string newHost, int port, bool https) { matchHost = newHost; matchPort = port; }

    static void Log(string s) { if (LogFilter.logDebug) Debug.Log("NetworkManager:" + s); }
    public virtual void OnStartHost() => Log("OnStartHost");
    public virtual void OnStartServer() => Log("OnStartServer");
    public virtual void OnStartClient(NetworkClient client) => Log("OnStartClient");
    public virtual void OnStopHost() => Log("OnStopHost");
    public virtual void OnStopServer() => Log("OnStopServer");
    public virtual void OnStopClient() => Log("OnStopClient");
    public virtual void OnServerConnect(NetworkConnection conn) => Log("OnServerConnect");
    public virtual void OnServerSceneChanged(string sceneName) => Log("OnServerSceneChanged " + sceneName);
    public virtual void OnClientConnect(NetworkConnection conn) { if (ClientScene.Ready(conn) && autoCreatePlayer) ClientScene.AddPlayer(conn, 0); }
    public virtual void OnClientSceneChanged(NetworkConnection conn) => OnClientConnect(conn);
    public virtual void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
    {
        // The player is instantiated at the prefab's own position here; UNet places it at a start
        // position from GetStartPosition, or at the origin when there is none.
        if (playerPrefab == null || playerPrefab.GetComponent<NetworkIdentity>() == null) Debug.LogError("The PlayerPrefab is empty on the NetworkManager or has no NetworkIdentity.");
        else NetworkServer.AddPlayerForConnection(conn, Instantiate(playerPrefab), playerControllerId);
    }
    public virtual void OnMatchCreate(bool success, string extendedInfo, MatchInfo matchInfo) { Log("OnMatchCreate " + extendedInfo); if (success) StartHost(matchInfo); }
    public virtual void OnMatchJoined(bool success, string extendedInfo, MatchInfo matchInfo) { Log("OnMatchJoined " + extendedInfo); if (success) StartClient(matchInfo); }
    public virtual void OnMatchList(bool success, string extendedInfo, List<MatchInfoSnapshot> matchList) { Log("OnMatchList " + extendedInfo); matches = matchList; }
    public virtual void OnDestroyMatch(bool success, string extendedInfo) => Log("OnDestroyMatch " + success + " " + extendedInfo);
    public virtual void OnDropConnection(bool success, string extendedInfo) => Log("OnDropConnection " + success + " " + extendedInfo);
    public virtual void OnSetMatchAttributes(bool success, string extendedInfo) => Log("OnSetMatchAttributes " + success + " " + extendedInfo);
}
