/*
 * Connects one player's game object to the match over Unity's networking layer, covering setup,
 * spell casting, readiness, match end and shared effects. Start resolves the factories, mana bar
 * and deck, subscribes to the GameManager match events, and, for the local player, registers the
 * instance and starts the ready handshake. Cast requests pass through CanCastSpell, go to the
 * server through CreatureFactory commands and then spend mana; the deck variants draw a
 * replacement card only when the cast reports success. Readiness is a synced bool toggled on the
 * server, which starts the match once every player is ready. Match end runs from the
 * summoner-death callback through a command to an RPC that each client turns into a win or a loss.
 * The Call, Invoke and registration members at the end carry each command and RPC between client
 * and server.
 */
using UnityEngine;
using UnityEngine.Networking;
using System;
using System.Collections;
using System.Collections.Generic;
using SummonersLeague.Utils;
using SummonersLeague.UnitEffects;
using static SummonersLeague.Utils.General;
using System.Runtime.InteropServices;

namespace SummonersLeague {
    /// <summary>
    /// One instance exists per connected player on every machine, so isLocalPlayer and isServer
    /// decide which branches run on a given copy.
    /// </summary>
    public class PlayerNetwork : NetworkBehaviour {
        /// <summary>
        /// Signature shared by the static spawn event and SafeGetLocalPlayer callbacks.
        /// </summary>
        public delegate void LocalPlayerSpawned (PlayerNetwork localPlayer);
        /// <summary>
        /// Raised once from Start of the local player's instance; it is never cleared there, so
        /// subscribers stay attached until ClearLocalPlayer resets it.
        /// </summary>
        public static event LocalPlayerSpawned localPlayerSpawned;

        /// <summary>
        /// Resolved in Start through GetHandleToComponent; CanCastSpell treats a null value as
        /// "cannot cast".
        /// </summary>
        GameManager gm;
        public ProjectileFactory projectileFactory;
        public CreatureFactory creatureFactory;
        public EffectFactory effectFactory;
        /// <summary>
        /// Kept disabled from Start until OnMatchStart enables and restarts it, so mana does not
        /// advance before the match.
        /// </summary>
        public Mana manabar;
        public Deck deck;
        /// <summary>
        /// Stays null until OnNewSummoner sees a summoner whose clientID equals this player's
        /// netId; while it is null every cast is refused.
        /// </summary>
        public Spell summoner;

        /// <summary>
        /// Changed on the server through Networkready so that dirty bit 1 is set and the value
        /// reaches clients through OnSerialize.
        /// </summary>
        [SyncVar]
        protected bool ready = false;

        /// <summary>
        /// Distance in world units that PushBackSpell moves a victim away from the blast centre.
        /// </summary>
        float blastStrength = 1.0f;
        /// <summary>
        /// Rate at which PushBackSpell advances t each fixed step; with a fixed step of 0.02 t
        /// grows by 0.06 per step and reaches 1 after 17 steps.
        /// </summary>
        float blastSpeed = 3f;

        /// <summary>
        /// Handle to the running shake, used so a new shake can stop the current one; it is null
        /// when no shake is running.
        /// </summary>
        Coroutine shakeRoutine;
        /// <summary>
        /// Camera position recorded before the first of any overlapping shakes, so an interrupted
        /// shake can be undone.
        /// </summary>
        Vector3 shakeOrigin;

        /// <summary>
        /// Components are resolved first because every later step in Start uses them.
        /// </summary>
        void Start () {
            GetHandleToComponent (ref gm, "GameManager");

            General.GetComponent(ref projectileFactory, gameObject);
            General.GetComponent(ref creatureFactory, gameObject);
            General.GetComponent(ref effectFactory, gameObject);

            // Both spawn points are set on the factory before registering, since later spawn
            // lookups such as GetAppropriateSpawn use them.
            creatureFactory.LocalClientSpawn = GameObject.Find("LocalClientSpawn");
            creatureFactory.RemoteClientSpawn = GameObject.Find("RemoteClientSpawn");
            creatureFactory.CallCmdRegisterPlayerNetwork(gameObject);
            // The mana bar is disabled only when it was found; the casting paths still call it
            // without this check.
            if (General.GetComponent(ref manabar, gameObject)) {
                manabar.enabled = false;
            }

            General.GetComponent(ref deck, gameObject);

            // Only the local player's deck is filled from the stored profile; remote copies keep
            // whatever the Deck component holds.
            if (isLocalPlayer) {
                deck.SpellDeck = ProfileManager.Instance.player.deck;
            }
            // Subscribe to these events
            if (isLocalPlayer || ProfileManager.Instance.LocalGame) {
                gm.MatchStartingCallback += OnMatchStarting;
                gm.MatchStartCallback += OnMatchStart;
                gm.SummonerDeadCallback += OnMatchEnd;
            }

            // The match canvas is looked up on every instance, but only the local player uses it
            // below.
            MatchUIManager m_UI = GameObject.Find("MatchCanvas").GetComponent<MatchUIManager>();
            if (isLocalPlayer) {
                ProfileManager.Instance.playerNet = this;
                NetworkHUD.Instance.OnClientConnected();
                creatureFactory.RegisterAllPrefabs();

                // A pure client turns its perspective 180 degrees so its own side is presented the
                // same way the host sees its side. It then asks the server to re-check readiness,
                // which matters when the host was already marked ready.
                if (!isServer) {
                    GameObject clientPersp = GameObject.Find("Client Perspective");
                    clientPersp.transform.Rotate(new Vector3(0, 1, 0), 180);
                    CallCmdUpdateReadyStatus();
                } else {
                    // The host's player records its own netId as the GameManager's hostID through
                    // a command that runs directly on the server.
                    CallCmdSetLocalPlayerID(netId.Value);
                }
                // The ready button calls OnReady, which toggles readiness rather than only setting
                // it.
                m_UI.matchReadyButton.onClick.AddListener(OnReady);
                // Online players are marked ready once automatically; in a local game readiness is
                // forced in UpdateReadyStatus, so the match starts when a ready toggle reaches the
                // server.
                if (!ProfileManager.Instance.LocalGame) {
                    CallCmdPlayerReady();
                }
            }
            // Listeners attached through SafeGetLocalPlayer before this point are invoked here
            // with this instance.
            if (isLocalPlayer && localPlayerSpawned != null) {
                localPlayerSpawned(this);
            }

            // Only the host's own player informs the GameManager of the local spawn.
            if (isLocalPlayer && isServer) {
                gm.OnLocalPlayerSpawn(this);
            }
            // Every copy subscribes, because any copy may be the owner of a summoner that appears
            // later.
            UnitManager.NewSummonerCallback += OnNewSummoner;
        }

        /// <summary>
        /// Unsubscribing again is harmless when OnNewSummoner already removed the handler after
        /// finding its summoner.
        /// </summary>
        void OnDestroy () {
            UnitManager.NewSummonerCallback -= OnNewSummoner;
        }

        /// <summary>
        /// Keeps the first summoner that belongs to this player and then unsubscribes, so later
        /// summoners from this player are not picked up by this handler.
        /// </summary>
        protected void OnNewSummoner (Spell summoner) {
            if (summoner.clientID == this.netId.Value) {
                this.summoner = summoner;
                UnitManager.NewSummonerCallback -= OnNewSummoner;
            }
        }

        /// <summary>
        /// The return value says whether the cast should be sent, and the out value says what the
        /// caller reports to its own caller. A missing, dead, frozen, flinched or animation-blocked
        /// summoner gives false/false, as does a match that has not started or too little mana. An
        /// unknown spell id or a non-castable spell gives result true with a return of false, so
        /// the caller reports success without sending anything or spending mana.
        /// </summary>
        protected bool CanCastSpell(int id, Vector3 position, out bool result) {
            if ( summoner == null ||  summoner.Health.IsDead() || 
                    summoner.effects == Spell.Effects.Frozen || 
                    summoner.effects == Spell.Effects.Flinched || 
                    summoner.effects == Spell.Effects.BlockAnimations ) {
                result = false; return false;
            }

            XMLParser parser = ProfileManager.Instance.xmlParser;

            // Spell data comes from the shared XML parser on ProfileManager; ids absent from it
            // are handled by the second rule described above.
            if (!parser.Spells.ContainsKey(id)) {
                result = true; return false;  //NOT OUR FAULT: spell wasn't in there.. whatever
            }

            SpellData spellInfo = parser.Spells[id];

            if ( !spellInfo.isCastable) {
                result = true; return false; //NOT OUR FAULT: passive etc
            }

            // The mana check is the last gate, so mana is tested only for spells that passed every
            // other rule.
            if (gm == null || !gm.matchStarted || manabar == null || !manabar.CanCastSpell (spellInfo.id)) {
                result = false; return false;
            }

            result = true; return true;

        }

        /// <summary>
        /// Draws a new card into the slot only when CastSpell reports true; that includes the case
        /// where CanCastSpell gave result true without casting.
        /// </summary>
        public bool CastDeckSpell (int deckCardNumber, RaycastHit rayHit) {
            SpellData data = deck.GetCardSpell (deckCardNumber);
            bool result = CastSpell (data.id, rayHit);
            if (result) {
                deck.DrawNewCard (deckCardNumber);
            }
            return result;
        }
        /// <summary>
        /// Minion spells need a hit on a collider tagged Ground, and the spawn point is the hit
        /// point. Other spells compare the spell data with each ValidTarget value together with the
        /// hit collider's tag: Minion or Summoner targets the Unit on the hit object, and Ground
        /// targets the hit point. Any other pairing returns false.
        /// </summary>
        public bool CastSpell (int id, RaycastHit rayHit) {
            bool result = false;
            if (creatureFactory.GetSpellData(id).isMinion) {
                if (rayHit.collider.CompareTag ("Ground")) {
                    result = CastMinion (id, rayHit.point);
                }
            } else {
                SpellData data = ProfileManager.Instance.xmlParser.Spells[id];
                if ((data == ValidTarget.Minion && rayHit.collider.CompareTag ("Minion")) ||
                    (data == ValidTarget.Summoner && rayHit.collider.CompareTag ("Summoner"))) {
                    // A tagged collider without a Unit component leaves result false.
                    Unit target = rayHit.transform.gameObject.GetComponent<Unit> ();
                    if (target != null) {
                        result = CastSupport (id, target);
                    }
                } else if (data == ValidTarget.Ground && rayHit.collider.CompareTag ("Ground")) {
                    result = CastSupport (id, rayHit.point);
                }
            }
            return result;
        }


        /// <summary>
        /// Same card handling as CastDeckSpell, applied to a spell aimed at a unit.
        /// </summary>
        public bool CastDeckSupport (int deckCardNumber, Unit target) {
            SpellData data = deck.GetCardSpell (deckCardNumber);
            bool result = CastSupport (data.id, target);
            if (result) {
                deck.DrawNewCard (deckCardNumber);
            }
            return result;
        }

        /// <summary>
        /// Sends the spell id, this player's netId and the target's netId to the server through the
        /// creature factory, then spends the mana locally. A refused cast spends nothing, and the
        /// return value is CanCastSpell's out value rather than its return value.
        /// </summary>
        public bool CastSupport (int id, Unit target) {
            bool isCastable = false;
            if (CanCastSpell (id, target.transform.position, out isCastable)) {
                creatureFactory.CallCmdCastSupport (id, netId.Value, target.netId.Value);
                manabar.CastSpell (id);
            }
            return isCastable;
        }



        /// <summary>
        /// Same card handling as CastDeckSpell, applied to a spell aimed at a ground position.
        /// </summary>
        public bool CastDeckSupport (int deckCardNumber, Vector3 position) {
            SpellData data = deck.GetCardSpell (deckCardNumber);
            bool result = CastSupport (data.id, position);
            if (result) {
                deck.DrawNewCard (deckCardNumber);
            }
            return result;
        }


        /// <summary>
        /// Same as the unit overload, but the world position is sent in place of a target netId.
        /// </summary>
        public bool CastSupport (int id, Vector3 position) {
            bool isCastable = false;
            if (CanCastSpell (id, position, out isCastable)) {
                creatureFactory.CallCmdCastPositionalSupport (id, netId.Value, position);
                manabar.CastSpell (id);
            }
            return isCastable;
        }


        /// <summary>
        /// Same card handling as CastDeckSpell, applied to placing a minion.
        /// </summary>
        public bool CastDeckMinion (int deckCardNumber, Vector3 pos) {
            SpellData data = deck.GetCardSpell (deckCardNumber);
            bool result = CastMinion (data.id, pos);
            if (result) {
                deck.DrawNewCard (deckCardNumber);
            }
            return result;
        }

        /// <summary>
        /// Sends the spawn request with the caster's netId so the server can tell which side the
        /// minion belongs to, then charges mana.
        /// </summary>
        public bool CastMinion (int id, Vector3 pos) {
            bool result = false;
            if (CanCastSpell (id, pos, out result)) {
                creatureFactory.CallCmdSpawnCreatureByID (id, netId.Value, pos);
                manabar.CastSpell (id);
            }
            return result;
        }

        /// <summary>
        /// Passes the spell id to the mana bar, which decides how much is restored for it.
        /// </summary>
        public void RestoreMana (int id) {
            manabar.RestoreMana (id);
        }

        /// <summary>
        /// Only the owning client may send the ready command for its own player object.
        /// </summary>
        public void OnReady () {
            if (isLocalPlayer) {
                CallCmdPlayerReady ();
            }
        }

        /// <summary>
        /// Flips the synced flag: a first call marks the player ready, and a second call un-readies
        /// the player.
        /// </summary>
        [Command]
        void CmdPlayerReady () {
            Networkready = !ready;
            UpdateReadyStatus ();
        }

        /// <summary>
        /// Re-checks readiness without changing this player's flag.
        /// </summary>
        [Command]
        void CmdUpdateReadyStatus () {
            UpdateReadyStatus ();
        }

        /// <summary>
        /// Scans every object tagged Player; each is expected to carry a PlayerNetwork. Online, a
        /// lone player never starts the match, and any player that is not ready blocks it, so with
        /// two players and one ready nothing happens. In a local game the check is overridden and
        /// the match starts on every call. Because each ready toggle calls this again, StartMatch
        /// can be reached more than once.
        /// </summary>
        [Server]
        void UpdateReadyStatus () {
            bool isAllReady = true;
            uint hostId = uint.MaxValue;
            GameObject[] players = GameObject.FindGameObjectsWithTag ("Player");
            if (players.Length == 1 && !ProfileManager.Instance.LocalGame) {
                return;
            }

            for (int i = 0; i < players.Length; i++) {
                PlayerNetwork p = players[i].GetComponent<PlayerNetwork> ();
                if (!p.ready) {
                    isAllReady = false; //found one that wasn't ready
                } else {
                    hostId = p.netId.Value;
                }
            }
            if (ProfileManager.Instance.LocalGame) {
                isAllReady = true; //if the game is local then we're forcing everyone to be ready instantly as there'll only ever be one local player.
            }
            if (isAllReady) {
                gm.StartMatch ();
            }
        }

        public void DestroyGameObject (GameObject go) {
            CallCmdDestroyGameObject (go);
        }

        /// <summary>
        /// Runs on the server for the sending player's object, so netId here is the sender's.
        /// </summary>
        [Command]
        public void CmdDestroyGameObject (GameObject go) {
            // Only a unit of the sending player's own team is destroyed.
            Spell spell = null;
            if (General.GetComponent (ref spell, go) && spell.clientID == netId.Value) {
                NetworkServer.Destroy (go);
            }
        }

        public void TriggerSpell (GameObject go) {
            CallCmdTriggerSpell (go);
        }

        /// <summary>
        /// Runs the ability's network trigger on the server for any object that carries a Spell
        /// component.
        /// </summary>
        [Command]
        public void CmdTriggerSpell (GameObject go) {
            Spell spell = null;
            if (General.GetComponent (ref spell, go)) {
                spell.abilityHandler.NetTrigger ();
            }
        }


        //--------------------------------------------------------
        // Match Starting
        //-------------------------------------------------------

        public void OnMatchStarting () {
            if (isLocalPlayer || ProfileManager.Instance.LocalGame) { // local game override. creatureFactory only weights towards this player
                // Each qualifying instance asks the server to spawn a summoner for its own netId.
                creatureFactory.CallCmdSpawnSummoner (netId.Value);
            }
        }

        /// <summary>
        /// Mana starts and restarts only on instances that subscribed in Start; the match clock
        /// runs only on the host's own player.
        /// </summary>
        public void OnMatchStart () {
            if (isLocalPlayer || ProfileManager.Instance.LocalGame) {
                manabar.enabled = true;
                manabar.Restart ();
                if (isServer && isLocalPlayer) {
                    GameManager.Instance.matchClock.enabled = true;
                }
            }
        }

        /// <summary>
        /// The callback fires on every subscribed copy, but only the local player sends the result,
        /// so a client reports each death once.
        /// </summary>
        public void OnMatchEnd (uint loserId) {
            if (isLocalPlayer) {
                CallCmdMatchEnd (loserId);
            }
        }
        #region Match End RPCS

        /// <summary>
        /// Clears the synced match flag before broadcasting, so casts fail CanCastSpell from then
        /// on.
        /// </summary>
        [Command]
        void CmdMatchEnd (uint loserId) {
            gm.NetworkmatchStarted = false;
            CallRpcMatchEnd (loserId);
        }

        /// <summary>
        /// Runs on every client's copy of the sending player. On the sender's own machine it is a
        /// win unless the sender lost, and on the other machine it is a win only if the sender
        /// lost. Example: host 1 sends loser 2; the host sees 1 ≠ 2 and wins, while the client's
        /// remote copy of 1 sees 1 ≠ 2 and loses. With uint.MaxValue no netId matches, and the last
        /// flag passed is true.
        /// </summary>
        [ClientRpc]
        void RpcMatchEnd (uint loser) {
            bool isWinner = true;
            if (isLocalPlayer) {
                if (netId.Value == loser) {
                    isWinner = false;
                }
            }
            if (!isLocalPlayer) {
                if (netId.Value != loser) {
                    isWinner = false;
                }
            }
            gm.HandleEndMatch (isWinner,false, loser == uint.MaxValue);
        }
        #endregion

        #region Helper Func's

        /// <summary>
        /// Returns the point relative to this player's spawn; for example, spawn (0,0,10) and point
        /// (2,0,12) give (2,0,2). Without a spawn the point is returned unchanged.
        /// </summary>
        public Vector3 SpawnToPoint (Vector3 point) {
            GameObject spawn = creatureFactory.GetAppropriateSpawn (netId.Value);
            if (spawn == null) {
                return point;
            }
            return (point - spawn.transform.position);
        }

        /// <summary>
        /// Returns the origin when no spawn is known for this player.
        /// </summary>
        public Vector3 GetSpawnPos () {
            GameObject spawn = creatureFactory.GetAppropriateSpawn (netId.Value);
            if (spawn == null) {
                return Vector3.zero;
            }
            return spawn.transform.position;
        }

        /// <summary>
        /// Measures the cast range from this player's spawn, not from the summoner's position.
        /// </summary>
        public bool IsWithinRange (Vector3 pos, float castrng, bool ignoreY=true) {
            GameObject spawn = creatureFactory.GetAppropriateSpawn (netId.Value);
            Vector3 spawnPos = spawn.transform.position;
            return InRange (spawnPos, pos, castrng, ignoreY);
        }

        /// <summary>
        /// With ignoreY both points are flattened to the ground plane, and the 0.01 tolerance keeps
        /// borderline casts valid: with range 5, a distance of 5.005 passes and 5.02 fails.
        /// </summary>
        public static bool InRange (Vector3  spawnPos, Vector3 pos, float castrng, bool ignoreY=true) {
            bool result = true;
            if (ignoreY) {
                pos = new Vector3 (pos.x, 0, pos.z);
                spawnPos = new Vector3 (spawnPos.x, 0, spawnPos.z);
            }
            float TOLERANCE = 0.01f;
            float distance = (spawnPos - pos).magnitude;
            if (castrng + TOLERANCE < distance) {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Predicate for UnitManager.GetAllUnits: packs the centre into xyz and the radius into w,
        /// and excludes the exploding spell itself and dead units. Example: centre distance 4,
        /// collider radius 0.5 and range 3.5 give 3.5, which is not greater than 3.5, so the unit
        /// is hit.
        /// </summary>
        private bool IsWithinRange (Spell target, Vector4 positionAndRange, Spell exploder) {
            if (target == exploder) {
                return false; // no self exploding!
            }
            Vector3 pos = new Vector3 (positionAndRange.x, positionAndRange.y, positionAndRange.z);
            float rng = positionAndRange.w;
            // take it from the edge rather than centre ( rng + half of collider width)
            float distance = (pos - target.transform.position).magnitude - target.Collider.radius;
            if (distance > rng) {
                return false;
            }
            if (target.Health.IsDead ()) {
                return false;
            }
            return true;
        }

        #endregion

        #region Bot Support

        /// <summary>
        /// The server spawns the bot's object so that it exists on every client.
        /// </summary>
        [Command]
        public void CmdSpawnBotPlayerNetwork (GameObject botPlayer) {
            NetworkServer.Spawn (botPlayer);
        }

        #endregion

        /// <summary>
        /// Runs on the server and writes the id into the GameManager's synced hostID.
        /// </summary>
        [Command]
        void CmdSetLocalPlayerID (uint id) {
            gm.NetworkhostID = id;
        }

        /// <summary>
        /// Use this if you need a method to be called when the local player
        /// is spawned on the network. This will circumvent a race between the 
        /// managers list of local player listeners being invoked and having 
        /// registered this method for callback. Use with caution as of yet 
        /// untested.
        /// </summary>
        /// <param name="getLocalPlayerCallback"></param>
        public static void SafeGetLocalPlayer (LocalPlayerSpawned getLocalPlayerCallback) {
            // Without a ProfileManager the callback is neither called nor subscribed.
            if (ProfileManager.Instance == null) {
                return;
            }
            // If the local player already exists the callback runs at once; otherwise it waits on
            // the event and stays subscribed for later spawns.
            if (ProfileManager.Instance.playerNet != null) {
                getLocalPlayerCallback (ProfileManager.Instance.playerNet);
            } else {
                PlayerNetwork.localPlayerSpawned += getLocalPlayerCallback;
            }
        }

        /// <summary>
        /// Drops every subscriber together with the stored local player, so callers must subscribe
        /// again for the next session.
        /// </summary>
        public static void ClearLocalPlayer () {
            localPlayerSpawned = null;
            if (ProfileManager.Instance != null) {
                ProfileManager.Instance.playerNet = null;
            }
        }


        /// <summary>
        /// Damages every living unit within range, measured from its collider edge, with a linear
        /// falloff. mod = 1 - distance/range is clamped to 0..1, and damage is round((max - min) *
        /// mod) + min. Example: range 4, max 50, min 10 and edge distance 1 give mod 0.75 and 40
        /// damage. A range of 0 divides by 1 instead. Summoners take damage but are not pushed or
        /// flinched.
        /// </summary>
        public void CmdSpawnExplosion (Vector3 position, float range, int maxDmg, int minDmg, GameObject spellGO) {
            Vector4 positionAndRange = new Vector4 (position.x, position.y, position.z, range);

            Spell exploder;
            if (spellGO != null) {
                 exploder = spellGO.GetComponent<Spell>();
            } else {
                exploder = null;
            }
            // The exploder may be null when no spell object was given, in which case no unit is
            // skipped as its source.
            List<Spell> victims =
                UnitManager.GetAllUnits<Vector4,Spell> (IsWithinRange, positionAndRange, exploder);

            // Only x and z go into the centre, so the falloff ignores height, unlike the range
            // test.
            Vector2 explosionCenter = new Vector3(position.x, position.z);
            for (int i = 0; i < victims.Count; i++) {
                Vector2 subjectCords = new Vector2 (victims[i].transform.position.x, victims[i].transform.position.z);
                float distanceFromExplosion = (explosionCenter - subjectCords).magnitude - victims[i].Collider.radius;
                // if it's outside the range (using the center as origin and its radius as the size) then clamp results between 0 & 1;
                float mod = 1.0f - (distanceFromExplosion / ((range != 0) ? range : 1));
                mod = Mathf.Clamp (mod, 0, 1);
                int dmg = Mathf.RoundToInt ((maxDmg - minDmg) * mod) + minDmg;
                Health.Damage damage = new Health.Damage {
                    damage = dmg
                };
                victims[i].Health.DoDamage(damage, null);
                if(victims[i].Data != SpellUtil.ID.Summoner) {
                    // The push direction points from the blast centre to the victim.
                    Vector3 dir = ((victims[i].transform.position - position)).normalized;
                    // The coroutine runs on the victim, so it ends if the victim is destroyed
                    // mid-push.
                    victims[i].StartCoroutine (PushBackSpell (victims[i].gameObject, dir));
                    victims[i].Effect.Flinch(1, false);
                }
                
            }
            // The burning check uses the same centre and range as the damage pass.
            PoolofDrool.LightOnFireTest (position, range);
        }

        /// <summary>
        /// Waits one frame, then moves the target over fixed steps using sqrt(t), which starts fast
        /// and slows down; at t = 0.25 it has covered half the distance. It finally snaps to endPos
        /// so any overshoot of t is discarded.
        /// </summary>
        IEnumerator PushBackSpell (GameObject target, Vector3 dir) {
            yield return null;
            float t = 0.0f;
            Vector3 startPos = target.transform.position;
            Vector3 endPos = startPos + dir * blastStrength;
            while (t < 1.0f) {
                yield return new WaitForFixedUpdate ();
                t += Time.fixedDeltaTime * blastSpeed;
                target.transform.position = Vector3.Lerp (startPos, endPos, Mathf.Sqrt (t));
            }
            target.transform.position = endPos;
        }


        #region CAMERA SHAKE
        /// <summary>
        /// Sent to the server, which replays the same shake parameters on every client.
        /// </summary>
        [Command]
        public void CmdShakeCamera (float time, float max_magnitude, float min_magnitude,
                                                 float max_intensity, float min_intensity) {

            CallRpcShakeCamera (time, max_magnitude, min_magnitude, max_intensity, min_intensity);
        }

        [ClientRpc]
        protected void RpcShakeCamera (float time, float max_magnitude, float min_magnitude,
                                                 float max_intensity, float min_intensity) {
            ShakeCamera (time, max_magnitude, min_magnitude, max_intensity, min_intensity);
        }

        /// <summary>
        /// When a shake is already running, it is stopped and the camera is put back at the
        /// recorded origin first, so shakes never stack offsets. Otherwise the current position
        /// becomes the new origin.
        /// </summary>
        public void ShakeCamera (float time, float max_magnitude, float min_magnitude,
                                                 float max_intensity, float min_intensity) {
            if (shakeRoutine != null) {
                StopCoroutine (shakeRoutine);
                shakeRoutine = null;
                Camera.main.transform.position = shakeOrigin; // undoes the stopped shake's displacement
            } else {
                shakeOrigin = Camera.main.transform.position;
            }
            shakeRoutine = StartCoroutine (ShakeCameraRoutine (time, max_magnitude, min_magnitude, max_intensity, min_intensity));
        }
        /// <summary>
        /// Each pass picks a random offset and intensity; the camera jumps to that offset and eases
        /// back toward its start as t falls from 1 to 0. Duration drops by the same amount as t, so
        /// each full pass uses up about 1 of duration.
        /// </summary>
        IEnumerator ShakeCameraRoutine (float duration, float max_magnitude, float min_magnitude, float max_intensity, float min_intensity) {
            yield return null;

            Vector3 originalPos = Camera.main.transform.position;
            Vector3 currentPos = Camera.main.transform.position;
            while (duration > 0) {
                float magnitude = UnityEngine.Random.Range (min_magnitude, max_magnitude);
                float intensity = UnityEngine.Random.Range (min_intensity, max_intensity);

                // When a pass would last longer than the remaining duration, intensity is raised
                // to fit; with duration 0.5 and intensity 1 it becomes 2.
                if (1.0f / intensity > duration) {
                    intensity = 1.0f / duration;
                }
                Vector3 targetPos = originalPos + UnityEngine.Random.insideUnitSphere * magnitude;

                float t = 1;
                while (t > 0) {
                    t -= (Time.fixedDeltaTime * intensity);
                    duration -= (Time.fixedDeltaTime * intensity);
                    Camera.main.transform.position = Vector3.Lerp (currentPos, targetPos, t);
                    yield return new WaitForFixedUpdate ();
                }
            }
            // Restoring the position and clearing the handle lets the next ShakeCamera record a
            // fresh origin.
            Camera.main.transform.position = originalPos;
            shakeRoutine = null;
        }
        #endregion
        #region SOUND STUFF


        /// <summary>
        /// Relays the sound to every client through the RPC, delay included.
        /// </summary>
        [Command]
        public void CmdPlaySound (string soundName, float delay) {
            CallRpcPlaySound (soundName, delay);
        }

        [ClientRpc]
        void RpcPlaySound (string soundName, float delay) {
            // The sound name and delay come straight from the command; the other arguments are
            // fixed.
            AudioController.Play (soundName, 1, delay, 0);
        }

        /// <summary>
        /// Pausing regeneration is done by disabling the mana bar component.
        /// </summary>
        public void CmdPauseManaRegen () {
            RpcPauseManaRegen ();
        }

        void RpcPauseManaRegen () {
            manabar.enabled = false;
        }

        /// <summary>
        /// Resuming regeneration re-enables the mana bar without restarting it, unlike
        /// OnMatchStart.
        /// </summary>
        public void CmdUnpauseManaRegen () {
            RpcUnpauseManaRegen ();
        }

        void RpcUnpauseManaRegen () {
            manabar.enabled = true;
        }

        #endregion

        #region Generated Code
        /// <summary>
        /// The setter goes through SetSyncVar with mask 1, which matches the bit tested in
        /// OnSerialize and OnDeserialize.
        /// </summary>
        public bool Networkready {
            get { return ready; }
            [param: In]
            set { SetSyncVar(value, ref ready, 1u); }
        }
        /// <summary>
        /// Receiving side of a command: refuses to run unless the server is active, then reads the
        /// arguments in the order the matching Call method wrote them.
        /// </summary>
        protected static void InvokeCmdCmdPlayerReady(NetworkBehaviour obj, NetworkReader reader) {
            if (!NetworkServer.active) {
                Debug.LogError ("Command CmdPlayerReady called on client.");
                return;
            }
            ((PlayerNetwork)obj).CmdPlayerReady();
        }

        protected static void InvokeCmdCmdUpdateReadyStatus(NetworkBehaviour obj, NetworkReader reader) {
            if (!NetworkServer.active) {
                Debug.LogError ("Command CmdUpdateReadyStatus called on client.");
                return;
            }
            ((PlayerNetwork)obj).CmdUpdateReadyStatus();
        }

        /// <summary>
        /// The game object is resolved from the network reference written by
        /// CallCmdDestroyGameObject.
        /// </summary>
        protected static void InvokeCmdCmdDestroyGameObject(NetworkBehaviour obj, NetworkReader reader) {
            if (!NetworkServer.active) {
                Debug.LogError ("Command CmdDestroyGameObject called on client.");
                return;
            }
            ((PlayerNetwork)obj).CmdDestroyGameObject(reader.ReadGameObject());
        }

        protected static void InvokeCmdCmdTriggerSpell(NetworkBehaviour obj, NetworkReader reader) {
            if (!NetworkServer.active) {
                Debug.LogError ("Command CmdTriggerSpell called on client.");
                return;
            }
            ((PlayerNetwork)obj).CmdTriggerSpell(reader.ReadGameObject());
        }



        /// <summary>
        /// The loser id is read packed because CallCmdMatchEnd writes it with WritePackedUInt32.
        /// </summary>
        protected static void InvokeCmdCmdMatchEnd(NetworkBehaviour obj, NetworkReader reader) {
            if (!NetworkServer.active) {
                Debug.LogError ("Command CmdMatchEnd called on client.");
                return;
            }
            ((PlayerNetwork)obj).CmdMatchEnd(reader.ReadPackedUInt32());
        }

        protected static void InvokeCmdCmdSpawnBotPlayerNetwork(NetworkBehaviour obj, NetworkReader reader) {
            if (!NetworkServer.active) {
                Debug.LogError ("Command CmdSpawnBotPlayerNetwork called on client.");
                return;
            }
            ((PlayerNetwork)obj).CmdSpawnBotPlayerNetwork(reader.ReadGameObject());
        }

        protected static void InvokeCmdCmdSetLocalPlayerID(NetworkBehaviour obj, NetworkReader reader) {
            if (!NetworkServer.active) {
                Debug.LogError ("Command CmdSetLocalPlayerID called on client.");
                return;
            }
            ((PlayerNetwork)obj).CmdSetLocalPlayerID(reader.ReadPackedUInt32());
        }

        /// <summary>
        /// The five floats are read back in the order they were written: time, max and min
        /// magnitude, then max and min intensity.
        /// </summary>
        protected static void InvokeCmdCmdShakeCamera(NetworkBehaviour obj, NetworkReader reader) {
            if (!NetworkServer.active) {
                Debug.LogError ("Command CmdShakeCamera called on client.");
                return;
            }
            ((PlayerNetwork)obj).CmdShakeCamera(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
        }

        protected static void InvokeCmdCmdPlaySound(NetworkBehaviour obj, NetworkReader reader) {
            if (!NetworkServer.active) {
                Debug.LogError ("Command CmdPlaySound called on client.");
                return;
            }
            ((PlayerNetwork)obj).CmdPlaySound(reader.ReadString(), reader.ReadSingle());
        }
        /// <summary>
        /// Sending side of a command: on the host it calls the command directly. A pure client
        /// writes a header, the command key and its own netId, then sends, and the server looks up
        /// the handler by that key.
        /// </summary>
        public void CallCmdPlayerReady() {
            if (!NetworkClient.active) {
                Debug.LogError ("Command function CmdPlayerReady called on server.");
                return;
            }
            if (isServer) {
                CmdPlayerReady();
                return;
            }
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write ((short)0);
            networkWriter.Write ((short)5);
            networkWriter.WritePackedUInt32 ((uint)kCmdCmdPlayerReady);
            networkWriter.Write (GetComponent<NetworkIdentity> ().netId);
            SendCommandInternal (networkWriter, 0, "CmdPlayerReady");
        }
        public void CallCmdUpdateReadyStatus() {
            if (!NetworkClient.active) {
                Debug.LogError ("Command function CmdUpdateReadyStatus called on server.");
                return;
            }
            if (isServer) {
                CmdUpdateReadyStatus();
                return;
            }
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write ((short)0);
            networkWriter.Write ((short)5);
            networkWriter.WritePackedUInt32 ((uint)kCmdCmdUpdateReadyStatus);
            networkWriter.Write (GetComponent<NetworkIdentity> ().netId);
            SendCommandInternal (networkWriter, 0, "CmdUpdateReadyStatus");
        }
        /// <summary>
        /// Arguments follow the netId in the same order the Invoke method reads them; changing one
        /// side without the other corrupts the read.
        /// </summary>
        public void CallCmdDestroyGameObject(GameObject go) {
            if (!NetworkClient.active) {
                Debug.LogError ("Command function CmdDestroyGameObject called on server.");
                return;
            }
            if (isServer) {
                CmdDestroyGameObject(go);
                return;
            }
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write ((short)0);
            networkWriter.Write ((short)5);
            networkWriter.WritePackedUInt32 ((uint)kCmdCmdDestroyGameObject);
            networkWriter.Write (GetComponent<NetworkIdentity> ().netId);
            networkWriter.Write (go);
            SendCommandInternal (networkWriter, 0, "CmdDestroyGameObject");
        }
        public void CallCmdTriggerSpell(GameObject go) {
            if (!NetworkClient.active) {
                Debug.LogError ("Command function CmdTriggerSpell called on server.");
                return;
            }
            if (isServer) {
                CmdTriggerSpell(go);
                return;
            }
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write ((short)0);
            networkWriter.Write ((short)5);
            networkWriter.WritePackedUInt32 ((uint)kCmdCmdTriggerSpell);
            networkWriter.Write (GetComponent<NetworkIdentity> ().netId);
            networkWriter.Write (go);
            SendCommandInternal (networkWriter, 0, "CmdTriggerSpell");
        }
        /// <summary>
        /// Reached from OnMatchEnd on the local player only.
        /// </summary>
        public void CallCmdMatchEnd(uint loserId) {
            if (!NetworkClient.active) {
                Debug.LogError ("Command function CmdMatchEnd called on server.");
                return;
            }
            if (isServer) {
                CmdMatchEnd(loserId);
                return;
            }
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write ((short)0);
            networkWriter.Write ((short)5);
            networkWriter.WritePackedUInt32 ((uint)kCmdCmdMatchEnd);
            networkWriter.Write (GetComponent<NetworkIdentity> ().netId);
            networkWriter.WritePackedUInt32(loserId);
            SendCommandInternal (networkWriter, 0, "CmdMatchEnd");
        }
        public void CallCmdSpawnBotPlayerNetwork(GameObject botPlayer) {
            if (!NetworkClient.active) {
                Debug.LogError ("Command function CmdSpawnBotPlayerNetwork called on server.");
                return;
            }
            if (isServer) {
                CmdSpawnBotPlayerNetwork(botPlayer);
                return;
            }
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)5);
            networkWriter.WritePackedUInt32 ((uint)kCmdCmdSpawnBotPlayerNetwork);
            networkWriter.Write (GetComponent<NetworkIdentity> ().netId);
            networkWriter.Write(botPlayer);
            SendCommandInternal (networkWriter, 0, "CmdSpawnBotPlayerNetwork");
        }
        /// <summary>
        /// Reached from Start on the host, where it always takes the direct path.
        /// </summary>
        public void CallCmdSetLocalPlayerID(uint id) {
            if (!NetworkClient.active) {
                Debug.LogError ("Command function CmdSetLocalPlayerID called on server.");
                return;
            }
            if (isServer) {
                CmdSetLocalPlayerID(id);
                return;
            }
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)5);
            networkWriter.WritePackedUInt32 ((uint)kCmdCmdSetLocalPlayerID);
            networkWriter.Write (GetComponent<NetworkIdentity> ().netId);
            networkWriter.WritePackedUInt32(id);
            SendCommandInternal (networkWriter, 0, "CmdSetLocalPlayerID");
        }
        public void CallCmdShakeCamera(float time, float max_magnitude, float min_magnitude, float max_intensity, float min_intensity) {
            if (!NetworkClient.active) {
                Debug.LogError ("Command function CmdShakeCamera called on server.");
                return;
            }
            if (isServer) {
                CmdShakeCamera(time, max_magnitude, min_magnitude, max_intensity, min_intensity);
                return;
            }
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)5);
            networkWriter.WritePackedUInt32 ((uint)kCmdCmdShakeCamera);
            networkWriter.Write (GetComponent<NetworkIdentity> ().netId);
            networkWriter.Write(time);
            networkWriter.Write(max_magnitude);
            networkWriter.Write(min_magnitude);
            networkWriter.Write(max_intensity);
            networkWriter.Write(min_intensity);
            SendCommandInternal (networkWriter, 0, "CmdShakeCamera");
        }
        public void CallCmdPlaySound(string soundName, float delay) {
            if (!NetworkClient.active) {
                Debug.LogError ("Command function CmdPlaySound called on server.");
                return;
            }
            if (isServer) {
                CmdPlaySound(soundName, delay);
                return;
            }
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)5);
            networkWriter.WritePackedUInt32 ((uint)kCmdCmdPlaySound);
            networkWriter.Write (GetComponent<NetworkIdentity> ().netId);
            networkWriter.Write(soundName);
            networkWriter.Write(delay);
            SendCommandInternal (networkWriter, 0, "CmdPlaySound");
        }

        /// <summary>
        /// Receiving side of an RPC: runs only where a client is active, which includes the host.
        /// </summary>
        protected static void InvokeRpcRpcMatchEnd(NetworkBehaviour obj, NetworkReader reader) {
            if (!NetworkClient.active) {
                Debug.LogError ("RPC RpcMatchEnd called on server.");
                return;
            }
            ((PlayerNetwork)obj).RpcMatchEnd(reader.ReadPackedUInt32());
        }

        protected static void InvokeRpcRpcShakeCamera(NetworkBehaviour obj, NetworkReader reader) {
            if (!NetworkClient.active) {
                Debug.LogError ("RPC RpcShakeCamera called on server.");
                return;
            }
            ((PlayerNetwork)obj).RpcShakeCamera(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
        }

        protected static void InvokeRpcRpcPlaySound(NetworkBehaviour obj, NetworkReader reader) {
            if (!NetworkClient.active) {
                Debug.LogError ("RPC RpcPlaySound called on server.");
                return;
            }
            ((PlayerNetwork)obj).RpcPlaySound(reader.ReadString(), reader.ReadSingle());
        }
        /// <summary>
        /// Server-only sender; the RPC is delivered to this object's copy on every client.
        /// </summary>
        public void CallRpcMatchEnd(uint loser) {
            if (!NetworkServer.active) {
                Debug.LogError ("RPC Function RpcMatchEnd called on client.");
                return;
            }
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)2);
            networkWriter.WritePackedUInt32 ((uint)kRpcRpcMatchEnd);
            networkWriter.Write (GetComponent<NetworkIdentity> ().netId);
            networkWriter.WritePackedUInt32(loser);
           SendRPCInternal (networkWriter, 0, "RpcMatchEnd");
        }
        /// <summary>
        /// Writes the five shake values in the order InvokeRpcRpcShakeCamera reads them.
        /// </summary>
        public void CallRpcShakeCamera(float time, float max_magnitude, float min_magnitude, float max_intensity, float min_intensity) {
            if (!NetworkServer.active) {
                Debug.LogError ("RPC Function RpcShakeCamera called on client.");
                return;
            }
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)2);
            networkWriter.WritePackedUInt32 ((uint)kRpcRpcShakeCamera);
            networkWriter.Write (GetComponent<NetworkIdentity> ().netId);
            networkWriter.Write(time);
            networkWriter.Write(max_magnitude);
            networkWriter.Write(min_magnitude);
            networkWriter.Write(max_intensity);
            networkWriter.Write(min_intensity);
            SendRPCInternal (networkWriter, 0, "RpcShakeCamera");
        }
        /// <summary>
        /// Writes the sound name and then the delay, matching the read order in
        /// InvokeRpcRpcPlaySound.
        /// </summary>
        public void CallRpcPlaySound(string soundName, float delay) {
            if (!NetworkServer.active) {
                Debug.LogError ("RPC Function RpcPlaySound called on client.");
                return;
            }
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)2);
            networkWriter.WritePackedUInt32 ((uint)kRpcRpcPlaySound);
            networkWriter.Write (GetComponent<NetworkIdentity> ().netId);
            networkWriter.Write(soundName);
            networkWriter.Write(delay);
            SendRPCInternal (networkWriter, 0, "RpcPlaySound");
        }
        /// <summary>
        /// Assigns every key and registers its handler under the same value; client and server
        /// share this code, so their keys agree. A new command needs its own key, an Invoke
        /// handler, a Call method and a registration here.
        /// </summary>
        static PlayerNetwork () {
            kCmdCmdPlayerReady = -474499883;
            NetworkBehaviour.RegisterCommandDelegate(typeof(PlayerNetwork), kCmdCmdPlayerReady, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdPlayerReady));
            kCmdCmdUpdateReadyStatus = 132832831;
            NetworkBehaviour.RegisterCommandDelegate(typeof(PlayerNetwork), kCmdCmdUpdateReadyStatus, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdUpdateReadyStatus));
            kCmdCmdDestroyGameObject = -34148162;
            NetworkBehaviour.RegisterCommandDelegate(typeof(PlayerNetwork), kCmdCmdDestroyGameObject, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdDestroyGameObject));
            kCmdCmdTriggerSpell = -1164771555;
            NetworkBehaviour.RegisterCommandDelegate(typeof(PlayerNetwork), kCmdCmdTriggerSpell, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdTriggerSpell));
            kCmdCmdMatchEnd = -1537997789;
            NetworkBehaviour.RegisterCommandDelegate(typeof(PlayerNetwork), kCmdCmdMatchEnd, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdMatchEnd));
            kCmdCmdSpawnBotPlayerNetwork = 1159077108;
            NetworkBehaviour.RegisterCommandDelegate (typeof (PlayerNetwork), kCmdCmdSpawnBotPlayerNetwork, new NetworkBehaviour.CmdDelegate (InvokeCmdCmdSpawnBotPlayerNetwork));
            kCmdCmdSetLocalPlayerID = 23952722;
            NetworkBehaviour.RegisterCommandDelegate (typeof (PlayerNetwork), kCmdCmdSetLocalPlayerID, new NetworkBehaviour.CmdDelegate (InvokeCmdCmdSetLocalPlayerID));
            kCmdCmdShakeCamera = -745348258;
            NetworkBehaviour.RegisterCommandDelegate (typeof (PlayerNetwork), kCmdCmdShakeCamera, new NetworkBehaviour.CmdDelegate (InvokeCmdCmdShakeCamera));
            kCmdCmdPlaySound = 1359362190;
            NetworkBehaviour.RegisterCommandDelegate (typeof (PlayerNetwork), kCmdCmdPlaySound, new NetworkBehaviour.CmdDelegate (InvokeCmdCmdPlaySound));
            kRpcRpcMatchEnd = -1589382663;
            NetworkBehaviour.RegisterRpcDelegate (typeof (PlayerNetwork), kRpcRpcMatchEnd, new NetworkBehaviour.CmdDelegate (InvokeRpcRpcMatchEnd));
            kRpcRpcShakeCamera = 1751195080;
            NetworkBehaviour.RegisterRpcDelegate (typeof (PlayerNetwork), kRpcRpcShakeCamera, new NetworkBehaviour.CmdDelegate (InvokeRpcRpcShakeCamera));
            kRpcRpcPlaySound = -233568904;
            NetworkBehaviour.RegisterRpcDelegate (typeof (PlayerNetwork), kRpcRpcPlaySound, new NetworkBehaviour.CmdDelegate (InvokeRpcRpcPlaySound));
            // Registers the behaviour by name for the networking layer's consistency check.
            NetworkCRC.RegisterBehaviour("PlayerNetwork", 0);
        }

        /// <summary>
        /// A full update writes only the ready value. A delta update writes the dirty mask followed
        /// by ready when bit 1 is set; if nothing is dirty the mask is still written and false is
        /// returned.
        /// </summary>
        public override bool OnSerialize(NetworkWriter writer, bool forceAll)
        {
            bool result;
            if (forceAll)
            {
                writer.Write(this.ready);
                result = true;
            }
            else
            {
                bool wroteDirtyBits = false;
                if ((this.syncVarDirtyBits & 1U) > 0U)
                {
                    if (!wroteDirtyBits)
                    {
                        writer.WritePackedUInt32(this.syncVarDirtyBits);
                        wroteDirtyBits = true;
                    }
                    writer.Write(this.ready);
                }
                if (!wroteDirtyBits)
                {
                    writer.WritePackedUInt32(this.syncVarDirtyBits);
                }
                result = wroteDirtyBits;
            }
            return result;
        }

        /// <summary>
        /// Mirrors OnSerialize: it reads the bare value on the initial state, otherwise the mask
        /// and then ready only when bit 1 is set.
        /// </summary>
        public override void OnDeserialize(NetworkReader reader, bool initialState)
        {
            if (initialState)
            {
                this.ready = reader.ReadBoolean();
            }
            else
            {
                int dirtyBits = (int)reader.ReadPackedUInt32();
                if ((dirtyBits & 1) != 0)
                {
                    this.ready = reader.ReadBoolean();
                }
            }
        }


        /// <summary>
        /// Keys are assigned in the static constructor and shared by every instance.
        /// </summary>
        static int kCmdCmdPlayerReady;

        static int kCmdCmdUpdateReadyStatus;

        static int kCmdCmdDestroyGameObject;

        static int kCmdCmdTriggerSpell;

        static int kCmdCmdMatchEnd;

        static int kRpcRpcMatchEnd;

        static int kCmdCmdSpawnBotPlayerNetwork;
        static int kCmdCmdSetLocalPlayerID;
        static int kCmdCmdShakeCamera;
        static int kRpcRpcShakeCamera;
        static int kCmdCmdPlaySound;
        static int kRpcRpcPlaySound;
        #endregion
    }// ends class
}// ends namespace
