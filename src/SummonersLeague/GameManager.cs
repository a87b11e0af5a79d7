/*
 * Keeps one reachable manager through a static Instance, runs deferred callbacks when it awakes,
 * and turns summoner deaths and the clock's time-up into loser reports. Match state is split:
 * matchStarted and hostID are synced from the server through dirty bits 1 and 2, while start and
 * end events are raised on each machine, the start ones by a server broadcast to RpcMatchStart.
 * Freezing acts on units, mana and the clock at once, and mana and the clock follow matchStarted.
 */
using System.Collections;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.Networking;
using SummonersLeague.Bot;

namespace SummonersLeague
{
    /// <summary>
    /// Runs a match. StartMatch raises MatchStartingCallback (the summoners spawn) and, once both
    /// summoners are there, MatchStartCallback with matchStarted true. A summoner's death, or the
    /// clock running out (a draw, uint.MaxValue), raises SummonerDeadCallback with the loser;
    /// the players turn it into HandleEndMatch, which raises MatchResultCallback and
    /// MatchEndCallback once.
    /// </summary>
    public class GameManager : NetworkBehaviour
    {
        public delegate void SummonerDead(uint loserId);

        public static GameManager Instance { get; private set; }
        public static float gameSpeed = 1f;
        /// <summary>
        /// Static, so requests made before any manager awakes are kept until one does.
        /// </summary>
        private static System.Action<GameManager> awakeCallback;

        public event System.Action MatchStartingCallback;
        public event System.Action MatchStartCallback;
        public event System.Action MatchEndCallback;
        public event SummonerDead SummonerDeadCallback;
        public event System.Action<Opponent> BotSpawnedCallback;
        public event System.Action<bool> MatchResultCallback;

        [SyncVar]
        public bool matchStarted;
        [SyncVar]
        public uint hostID;

        public MatchClock matchClock;
        public ArenaHelper.ArenaSwitcher ArenaHelper = new ArenaHelper.ArenaSwitcher();

        /// <summary>
        /// The player object of the bot in a local game: Opponent, PlayerNetwork, the factories,
        /// Mana and Deck.
        /// </summary>
        [SerializeField]
        private GameObject botPlayerPrefab;
        [SerializeField]
        private HandManager handManager;

        /// <summary>
        /// Both guards belong to this instance: a second StartMatch or HandleEndMatch on the same
        /// manager does nothing.
        /// </summary>
        private bool matchStarting;
        private bool matchEnded;

        public HandManager HandManager
        {
            get
            {
                if (handManager == null) handManager = FindObjectOfType<HandManager>();
                return handManager;
            }
        }

        /// <summary>
        /// Calls back now if the manager exists, otherwise when it awakes.
        /// </summary>
        public static void SafeGetGameManager(System.Action<GameManager> callback)
        {
            if (Instance != null) callback(Instance);
            else awakeCallback += callback;
        }

        private void Awake()
        {
            Instance = this;
            if (matchClock == null) matchClock = GetComponent<MatchClock>();
            // The clock stays disabled from here on; only SetFrozen turns it on, on the server and
            // after the match has started.
            if (matchClock == null) matchClock = gameObject.AddComponent<MatchClock>();
            matchClock.enabled = false;
            matchClock.TimeUpCallback += () => OnSummonerDead(uint.MaxValue);
            UnitManager.NewSummonerCallback += OnNewSummoner;

            // The list is detached before it runs, so a callback that asks again is served at once
            // through Instance, and no callback runs twice.
            System.Action<GameManager> callback = awakeCallback;
            awakeCallback = null;
            if (callback != null) callback(this);
        }

        private void OnDestroy()
        {
            // The summoner event is static, so without unsubscribing a destroyed manager would
            // keep receiving new summoners.
            UnitManager.NewSummonerCallback -= OnNewSummoner;
            if (Instance == this) Instance = null;
        }

        private void OnNewSummoner(Spell summoner)
        {
            // The lambda captures this summoner, so the loser reported is its clientID, whatever
            // object the death callback passes.
            summoner.Health.DeathCallback += (GameObject healthGO) => OnSummonerDead(summoner.clientID);
        }

        private void OnSummonerDead(uint loserId)
        {
            if (SummonerDeadCallback != null) SummonerDeadCallback(loserId);
        }

        /// <summary>
        /// In a local game, spawns the bot's player object through the local player.
        /// </summary>
        public void OnLocalPlayerSpawn(PlayerNetwork localPlayer)
        {
            if (!ProfileManager.Instance.LocalGame) return;
            GameObject botPlayer = Instantiate(botPlayerPrefab);
            localPlayer.CallCmdSpawnBotPlayerNetwork(botPlayer);
            if (BotSpawnedCallback != null) BotSpawnedCallback(botPlayer.GetComponent<Opponent>());
        }

        public void StartMatch()
        {
            if (matchStarting) return;
            matchStarting = true;
            StartCoroutine(StartMatchRoutine());
        }

        private IEnumerator StartMatchRoutine()
        {
            CallRpcMatchStart(false);
            // The condition is checked once per frame, and the match waits for at least two
            // summoners however long that takes.
            yield return new WaitUntil(() => UnitManager.GetAllSummoners().Count > 1);
            // Set before the start broadcast, because SetFrozen enables mana and the clock only
            // once matchStarted is true.
            NetworkmatchStarted = true;
            CallRpcMatchStart(true);
        }

        [ClientRpc]
        void RpcMatchStart(bool started)
        {
            System.Action callback = started ? MatchStartCallback : MatchStartingCallback;
            if (callback != null) callback();
        }

        /// <summary>
        /// A draw is no win; an opponent who left is one.
        /// </summary>
        public void HandleEndMatch(bool isWinner, bool opponentLeft, bool draw)
        {
            if (matchEnded) return;
            matchEnded = true;
            matchClock.enabled = false;
            // Only the server may write the synced flag; clients receive the change through it.
            if (NetworkServer.active) NetworkmatchStarted = false;
            // For example, isWinner false, opponentLeft true and draw false give a win; any draw
            // gives false.
            if (MatchResultCallback != null) MatchResultCallback((isWinner || opponentLeft) && !draw);
            if (MatchEndCallback != null) MatchEndCallback();
        }

        public void FreezeMatch()
        {
            SetFrozen(true);
        }

        public void UnfreezeMatch()
        {
            SetFrozen(false);
        }

        /// <summary>
        /// Stops or resumes every unit, the players' mana and the clock.
        /// </summary>
        private void SetFrozen(bool frozen)
        {
            foreach (Spell unit in UnitManager.GetAllUnits())
            {
                if (frozen) unit.Effect.Freeze();
                else unit.Effect.Unfreeze();
            }
            foreach (GameObject player in GameObject.FindGameObjectsWithTag("Player"))
            {
                // Each object tagged Player needs a Mana component. Mana runs only when unfrozen
                // and after the start, so unfreezing before the match starts keeps it off.
                player.GetComponent<Mana>().enabled = !frozen && matchStarted;
            }
            // The clock runs only on the server, so only the server's clock reports the time-up.
            matchClock.enabled = !frozen && matchStarted && NetworkServer.active;
        }

        #region Generated Code
        /// <summary>
        /// Writing through this property marks dirty bit 1 so the change is sent; writing
        /// matchStarted directly would not mark it.
        /// </summary>
        public bool NetworkmatchStarted
        {
            get { return matchStarted; }
            [param: In]
            set { SetSyncVar(value, ref matchStarted, 1u); }
        }

        public uint NetworkhostID
        {
            get { return hostID; }
            [param: In]
            set { SetSyncVar(value, ref hostID, 2u); }
        }

        protected static void InvokeRpcRpcMatchStart(NetworkBehaviour obj, NetworkReader reader)
        {
            // Runs on a receiving client and reads the single bool that CallRpcMatchStart wrote
            // after its header.
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC RpcMatchStart called on server.");
                return;
            }
            ((GameManager)obj).RpcMatchStart(reader.ReadBoolean());
        }

        public void CallRpcMatchStart(bool started)
        {
            // Only the server may send. The message carries a header, the call's hash, this
            // object's netId and the bool, and goes out on channel 0.
            if (!NetworkServer.active)
            {
                Debug.LogError("RPC Function RpcMatchStart called on client.");
                return;
            }
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)2);
            networkWriter.WritePackedUInt32((uint)kRpcRpcMatchStart);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            networkWriter.Write(started);
            SendRPCInternal(networkWriter, 0, "RpcMatchStart");
        }

        static GameManager()
        {
            // Registers InvokeRpcRpcMatchStart under the same hash that CallRpcMatchStart writes,
            // which is how a received call finds its handler.
            kRpcRpcMatchStart = -2006657397;
            NetworkBehaviour.RegisterRpcDelegate(typeof(GameManager), kRpcRpcMatchStart, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcMatchStart));
            NetworkCRC.RegisterBehaviour("GameManager", 0);
        }

        public override bool OnSerialize(NetworkWriter writer, bool forceAll)
        {
            // With forceAll, both fields are written and no mask comes before them. Otherwise the
            // mask comes first and only the flagged fields follow; for example, mask 2 sends just
            // hostID. The return value tells whether anything was written.
            uint dirtyBits = forceAll ? 3u : syncVarDirtyBits;
            if (!forceAll) writer.WritePackedUInt32(dirtyBits);
            if ((dirtyBits & 1u) != 0) writer.Write(matchStarted);
            if ((dirtyBits & 2u) != 0) writer.WritePackedUInt32(hostID);
            return dirtyBits != 0;
        }

        public override void OnDeserialize(NetworkReader reader, bool initialState)
        {
            // Mirrors OnSerialize: an initial state carries both fields without a mask, and an
            // update reads the mask first, so the read order must match the write order.
            uint dirtyBits = initialState ? 3u : reader.ReadPackedUInt32();
            if ((dirtyBits & 1u) != 0) matchStarted = reader.ReadBoolean();
            if ((dirtyBits & 2u) != 0) hostID = reader.ReadPackedUInt32();
        }

        static int kRpcRpcMatchStart;
        #endregion
    }
}
