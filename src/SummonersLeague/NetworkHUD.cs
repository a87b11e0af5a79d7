/*
 * Drives the online and local multiplayer menu flow for a Unity NetworkManager and publishes a
 * static instance that other code can reach or wait for. A join click lists up to ten matchmaker
 * matches, hands the result to the manager, then joins the last listed match or creates a new one.
 * The connecting and isConnected flags block repeat clicks until OnClientConnected or a disconnect
 * changes them. Cancelling, quitting or pausing hides the server, and OnServerHidden then drops
 * the connection. Returning to the "menu" scene clears all subscribers and flags.
 */
using UnityEngine;
using System;
using System.Linq;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;
using UnityEngine.Networking.Types;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

namespace SummonersLeague
{
    public partial class NetworkHUD : NetworkBehaviour
    {
        public NetworkManager netManager;

        public static NetworkHUD Instance
        {
            get { return createdInstance; }
        }

        #region Event Handlers

        /// <summary>
        /// Static so handlers can subscribe before any instance exists; Awake fires it once and
        /// then empties it.
        /// </summary>
        private static OnNetworkHUDCreated networkHUDCreatedCallback;
        private OnStartedConnecting startedConnectingCallback;
        private OnFailedConnect failedConnectCallback;

        public delegate void OnNetworkHUDCreated(NetworkHUD netHUD);
        public static event OnNetworkHUDCreated NetworkHUDCreatedCallback
        {
            add
            {
                // Once a HUD has been created, a new subscriber runs at once and is never stored;
                // otherwise it is queued unless the same delegate is already in the list.
                if (networkHUDCreated && createdInstance != null)
                {
                    value(createdInstance);
                }
                else if(networkHUDCreatedCallback == null || networkHUDCreatedCallback.GetInvocationList().
                    Contains(value) == false)
                {
                    networkHUDCreatedCallback += value;
                }
            }
            remove
            {
                networkHUDCreatedCallback -= value;
            }
        }

        public delegate void OnStartedConnecting();
        public event OnStartedConnecting StartedConnectingCallback
        {
            add
            {
                // No duplicate check here, so adding the same handler twice runs it twice per
                // connection attempt.
                startedConnectingCallback += value;
            }
            remove
            {
                startedConnectingCallback -= value;
            }
        }

        public delegate void OnFailedConnect();
        public event OnFailedConnect FailedConnectCallback
        {
            add
            {
                if(failedConnectCallback == null ||
                    failedConnectCallback.GetInvocationList().
                    Contains(value) == false)
                {
                    failedConnectCallback += value;
                }
            }
            remove
            {
                failedConnectCallback -= value;
            }
        }

        #endregion

        #region Game Logic

        protected const long APP_ID = 1141452;
        protected const float REFRESH_TIME = 1.0f;
        /// <summary>
        /// Holds the REFRESH_TIME start value of 1.0.
        /// </summary>
        protected float refreshServerListTimer = REFRESH_TIME;

        protected bool isConnected = false;
        protected bool connecting = false;
        /// <summary>
        /// Guards StartLocalGame against a second host start until the menu scene resets it.
        /// </summary>
        protected bool startPressed = false;

        #endregion

        #region UNITY Methods

        private static NetworkHUD createdInstance;

        private void Awake()
        {
            if (netManager == null)
            {
                netManager = GetComponent<NetworkManager>();
            }

            // The flag is set before the queued handlers run, so any handler those handlers
            // subscribe is invoked at once instead of being queued and lost when the list is
            // cleared.
            networkHUDCreated = true;
            createdInstance = this;
            if(networkHUDCreatedCallback != null)
            {
                networkHUDCreatedCallback(this);
                networkHUDCreatedCallback = null;
            }
        }

        private void Start()
        {
            netManager.logLevel = LogFilter.FilterLevel.Warn;
            // Removed again in OnDestroy so a destroyed HUD is not called on later scene changes.
            SceneManager.activeSceneChanged += OnSceneLoaded;
        }

        public void OnSceneLoaded(Scene oldScene, Scene newScene)
        {
            // Resets only on entering "menu" from a different scene; reloading "menu" while
            // already in "menu" leaves state as it is.
            if(SceneSwappedTo(oldScene, newScene, "menu"))
            {
                networkHUDCreatedCallback = null;
                startedConnectingCallback = null;
                failedConnectCallback = null;
                isConnected = false;
                connecting = false;
                startPressed = false;
            }
        }

        private bool SceneSwappedTo(Scene oldScene, Scene newScene, string sceneName)
        {
            return newScene.name == sceneName && oldScene.name != sceneName;
        }

        private void OnDestroy()
        {
            networkHUDCreated = false;
            SceneManager.activeSceneChanged -= OnSceneLoaded;
        }

        #endregion

        public string GenerateServerList()
        {
            string serverList = string.Empty;
            if (netManager.matches != null)
            {
                foreach (var match in netManager.matches)
                {
                    serverList += match.name + "\n";
                }
            }

            return serverList;
        }

        /// <summary>
        /// Reports true during a connection attempt even when the match list is empty or null, so
        /// callers keep treating a server as pending.
        /// </summary>
        public bool IsThereAnyActiveServer()
        {
            bool serverAvailable = false;
            if (this.netManager.matches != null)
            {
                serverAvailable = this.netManager.matches.Count > 0;
            }

            if(connecting)
            {
                serverAvailable = true;
            }

            return serverAvailable;
        }

        /// <summary>
        /// Sets the LocalGame profile flag after the host has started; online joins set it to false
        /// instead.
        /// </summary>
        public void StartLocalGame()
        {
            if(startPressed)
            {
                return;
            }

            startPressed = true;

            HostLocalServer();
            ProfileManager.Instance.LocalGame = true;
        }

        public void OnJoinButtonClick()
        {
            if (this.connecting || this.isConnected)
            {
                return;
            }

            ProfileManager.Instance.LocalGame = false;

            this.ListMatches(this.OnMatchList_ButtonClick);
        }

        /// <summary>
        /// The manager must store the list first, because HandleJoinButtonClick reads
        /// netManager.matches; on failure nothing else happens.
        /// </summary>
        private void OnMatchList_ButtonClick(bool success, string extendedInfo, List<UnityEngine.Networking.Match.MatchInfoSnapshot> matchList)
        {
            this.netManager.OnMatchList(success, extendedInfo, matchList);

            if (success)
            {
                this.HandleJoinButtonClick();
            }
        }
        
        private void HandleJoinButtonClick()
        {
            // make sure server list has been loaded
            if (this.netManager.matches == null)
            {
                return;
            }

            // don't try to connect if you are already trying to connect to a server
            if (this.connecting)
            {
                return;
            }

            // Only reached while not connecting; if already connected, the same click disconnects.
            if (!this.isConnected)
            {
                this.connecting = true;

                // fire the start connecting event
                if (this.startedConnectingCallback != null)
                {
                    this.startedConnectingCallback();
                }

                // iterate through servers in server list and use last one in list
                UnityEngine.Networking.Match.MatchInfoSnapshot match = null;
                // Keeps the last entry; with matches A, B, C it joins C, and with an empty list
                // match stays null and a new match is created.
                foreach (var matchInList in this.netManager.matches)
                {
                    match = matchInList;
                }

                // connect to found match or host a new one if none exist
                if (match != null)
                {
                    this.ConnectToServer(match);
                }
                else
                {
                    this.HostServer();
                }
            }
            else
            {
                this.DisconnectFromServer();
            }
        }

        private void ConnectToServer(UnityEngine.Networking.Match.MatchInfoSnapshot match)
        {

            // Copies the chosen match's name and size onto the manager before the join request, so
            // they are set when the join callback runs.
            this.netManager.matchName = match.name;
            this.netManager.matchSize = (uint)match.maxSize;

            // connect to an existing server AKA a match
            this.netManager.matchMaker.JoinMatch(match.networkId, string.Empty,
                string.Empty, string.Empty, 0, 0, this.OnMatchJoined);
        }

        private void HostServer()
        {
            // start a new match which triggers a server to start with the 
            // host
            this.netManager.matchMaker.CreateMatch("ServerName", 2, true,
                string.Empty, string.Empty, string.Empty, 0, 0, this.OnMatchCreate);
        }

        private void HostLocalServer()
        {
            netManager.StartHost();
        }

        public void DisconnectFromServer()
        {
            var matchInfo = this.netManager.matchInfo;
            // With no matchmaker info the session is treated as local or unmatched, so the host is
            // stopped directly and connecting is cleared at once.
            if (matchInfo == null)
            {
                this.netManager.StopHost();
                this.connecting = false;

                return;
            }

            // Online sessions are dropped through the matchmaker with the match's network, node
            // and domain IDs, finishing in OnDropConnection.
            this.netManager.matchMaker.DropConnection(matchInfo.networkId, matchInfo.nodeId, matchInfo.domain, this.OnDropConnection);
        }
                                                   
        private void OnApplicationPause(bool paused)
        {
            // Called with false whether the app is pausing or resuming.
            this.HideServer(false);
        }

        private void OnApplicationQuit()
        {
            this.HideServer(true);
        }

        /// <summary>
        /// Ends the connecting state that HandleJoinButtonClick began, which lets the next join
        /// click disconnect instead.
        /// </summary>
        public void OnClientConnected()
        {
            this.isConnected = true;
            this.connecting = false;
        }
        
        private void ListMatches(NetworkMatch.DataResponseDelegate<List<UnityEngine.Networking.Match.MatchInfoSnapshot>> callback)
        {
            if (this.netManager.matchMaker == null)
            {
                // Starts the matchmaker on first use, so ListMatches can be called before any
                // match work has been done.
                this.StartMatchMaker();
            }

            // Asks for page 0 with a page size of 10, no name filter and private matches excluded.
            this.netManager.matchMaker.ListMatches(0, 10, string.Empty, false, 0, 0, callback);
        }

        private void StartMatchMaker()
        {
            this.netManager.StartMatchMaker();
        }

        public void OnCancelClick()
        {
            if (this.connecting || this.isConnected)
            {
                // The GameManager match flag is cleared only for an established connection, not
                // for an attempt still in progress.
                if(isConnected && GameManager.Instance != null)
                {
                    GameManager.Instance.NetworkmatchStarted = false;
                }

                this.HideServer(true);
            }
        }

        public void HideServer()
        {
            this.HideServer(false);
        }

        /// <summary>
        /// Passes the attribute result to the manager and then disconnects, so hiding the match
        /// comes before dropping it.
        /// </summary>
        public void OnServerHidden(bool success, string extendedInfo)
        {
            this.netManager.OnSetMatchAttributes(success, extendedInfo);

            this.DisconnectFromServer();
        }

        static bool networkHUDCreated = false;

        public bool HasConnectedClients()
        {
            // Needs more than one entry in the server's connection list, so a single connection
            // does not count as a connected client.
            return NetworkServer.connections.Count > 1;
        }

        #region NetworkBehaviour

        /// <summary>
        /// Returning false tells UNET there is no changed state to send; this behaviour syncs no
        /// data.
        /// </summary>
        public override bool OnSerialize(NetworkWriter writer, bool forceAll)
        {
            return false;
        }

        /// <summary>
        /// Reads nothing, matching OnSerialize, which writes nothing.
        /// </summary>
        public override void OnDeserialize(NetworkReader reader, bool initialState)
        {
        }

        #endregion
    }
}
