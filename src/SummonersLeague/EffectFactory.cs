/*
 * Shows short-lived visual effects on every client. Code on the server calls one of the commands,
 * which relays a ClientRpc. Each client then takes an instance from a per-type pool, places and
 * scales it, and a coroutine puts it back after effectLifeTime. Pools are made lazily the first
 * time a type is shown, so every client keeps its own pools.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using SummonersLeague.Utils;

namespace SummonersLeague
{
    /// <summary>
    /// Shows the short-lived effects. A type's prefab is the one in effectPrefabs named as the
    /// Effects.Type; its instances are pooled and put back after effectLifeTime seconds. The
    /// commands run on the server and show the effect on the clients; a type without a prefab
    /// shows nothing.
    /// </summary>
    public class EffectFactory : NetworkBehaviour
    {
        [SerializeField]
        protected List<GameObject> effectPrefabs = new List<GameObject>();
        /// <summary>
        /// Seconds each shown effect stays out before ReturnToPool takes it back.
        /// </summary>
        [SerializeField]
        protected float effectLifeTime = 2f;

        /// <summary>
        /// Filled lazily, one entry per type. A type with no prefab is stored as null so its prefab
        /// search runs only once.
        /// </summary>
        private Dictionary<Effects.Type, ObjectPooling> pools = new Dictionary<Effects.Type, ObjectPooling>();

        /// <summary>
        /// The effect follows the object.
        /// </summary>
        [Command]
        public void CmdSpawnEffect(Effects.Type type, GameObject target)
        {
            RpcSpawnEffect(type, target);
        }

        [Command]
        public void CmdSpawnEffectOnPosition(Effects.Type type, Vector3 position, float scale)
        {
            RpcSpawnEffectOnPosition(type, position, scale);
        }

        [Command]
        public void CmdSpawnEffectOnSummoner(Effects.Type type, uint team)
        {
            // When the team has no summoner, no RPC is sent at all.
            Spell summoner = UnitManager.GetSummoner(team);
            if (summoner != null)
                RpcSpawnEffect(type, summoner.gameObject);
        }

        [ClientRpc]
        protected void RpcSpawnEffect(Effects.Type type, GameObject target)
        {
            // A target that no longer exists on this client is skipped. Otherwise the effect is
            // placed at the target, at scale 1, and parented to it so it follows.
            if (target != null)
                SpawnEffect(type, target.transform.position, 1f, target.transform);
        }

        [ClientRpc]
        protected void RpcSpawnEffectOnPosition(Effects.Type type, Vector3 position, float scale)
        {
            SpawnEffect(type, position, scale, null);
        }

        private void SpawnEffect(Effects.Type type, Vector3 position, float scale, Transform parent)
        {
            ObjectPooling pool;
            if (!pools.TryGetValue(type, out pool))
            {
                // The name match is exact and case-sensitive, against the enum value's ToString.
                // For example, the first time a type with no prefab is shown, a null pool is
                // stored, and every later call returns at the null check.
                GameObject prefab = effectPrefabs.Find(effect => effect.name == type.ToString());
                pool = prefab != null ? new ObjectPooling(prefab, original => Instantiate(original)) : null;
                pools[type] = pool;
            }
            if (pool == null)
                return;

            GameObject go = pool.GetObject();
            // The parent is set first. position is in world space, but localScale is relative to
            // the parent, so under a scaled target the effect's world size differs from scale.
            go.transform.SetParent(parent);
            go.transform.position = position;
            go.transform.localScale = Vector3.one * scale;
            go.SetActive(true);
            // Each instance gets its own timer, so overlapping effects of one type return
            // independently.
            StartCoroutine(ReturnToPool(pool, go));
        }

        private IEnumerator ReturnToPool(ObjectPooling pool, GameObject effect)
        {
            yield return Yielder.WaitForSeconds(effectLifeTime);
            // An effect destroyed with the object it followed is left to the pool to replace.
            if (effect != null)
            {
                // Unparented before it goes back, so the pooled object is not later destroyed
                // along with a target it no longer follows.
                effect.transform.SetParent(null);
                pool.ReturnObjectToPool(effect);
            }
        }

        #region Generated Code
        /// <summary>
        /// Reads the type as an int, then the position and the scale, in the order
        /// CallCmdSpawnEffectOnPosition writes them. It refuses to run without an active server.
        /// </summary>
        protected static void InvokeCmdCmdSpawnEffectOnPosition(NetworkBehaviour obj, NetworkReader reader) {
            if (!NetworkServer.active) {
                Debug.LogError ("Command CmdSpawnEffectOnPosition called on client.");
                return;
            }
            ((EffectFactory)obj).CmdSpawnEffectOnPosition((Effects.Type)reader.ReadInt32(), reader.ReadVector3(), reader.ReadSingle());
        }

        /// <summary>
        /// Reads the type as an int and then the team, in the order CallCmdSpawnEffectOnSummoner
        /// writes them.
        /// </summary>
        protected static void InvokeCmdCmdSpawnEffectOnSummoner(NetworkBehaviour obj, NetworkReader reader) {
            if (!NetworkServer.active) {
                Debug.LogError ("Command CmdSpawnEffectOnSummoner called on client.");
                return;
            }
            ((EffectFactory)obj).CmdSpawnEffectOnSummoner((Effects.Type)reader.ReadInt32(), reader.ReadPackedUInt32());
        }
        /// <summary>
        /// On the host the command runs directly. A remote client writes the header, the command id
        /// and the netId, then the type as an int, the position and the scale, and sends on channel
        /// 0.
        /// </summary>
        public void CallCmdSpawnEffectOnPosition(Effects.Type type, Vector3 position, float scale) {
            if (!NetworkClient.active) {
                Debug.LogError ("Command function CmdSpawnEffectOnPosition called on server.");
                return;
            }
            if (isServer) {
                CmdSpawnEffectOnPosition(type, position, scale);
                return;
            }
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)5);
            networkWriter.WritePackedUInt32 ((uint)kCmdCmdSpawnEffectOnPosition);
            networkWriter.Write (GetComponent<NetworkIdentity> ().netId);
            networkWriter.Write((int)type);
            networkWriter.Write(position);
            networkWriter.Write(scale);
            SendCommandInternal (networkWriter, 0, "CmdSpawnEffectOnPosition");
        }
        public void CallCmdSpawnEffectOnSummoner(Effects.Type type, uint team) {
            if (!NetworkClient.active) {
                Debug.LogError ("Command function CmdSpawnEffectOnSummoner called on server.");
                return;
            }
            if (isServer) {
                CmdSpawnEffectOnSummoner(type, team);
                return;
            }
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)5);
            networkWriter.WritePackedUInt32 ((uint)kCmdCmdSpawnEffectOnSummoner);
            networkWriter.Write (GetComponent<NetworkIdentity> ().netId);
            networkWriter.Write((int)type);
            networkWriter.WritePackedUInt32(team);
            SendCommandInternal (networkWriter, 0, "CmdSpawnEffectOnSummoner");
        }
        /// <summary>
        /// Binds each command id to its reader. The Call methods write these same ids.
        /// </summary>
        static EffectFactory () {
            kCmdCmdSpawnEffectOnPosition = 1218244166;
            NetworkBehaviour.RegisterCommandDelegate (typeof (EffectFactory), kCmdCmdSpawnEffectOnPosition, new NetworkBehaviour.CmdDelegate (InvokeCmdCmdSpawnEffectOnPosition));
            kCmdCmdSpawnEffectOnSummoner = -1281429909;
            NetworkBehaviour.RegisterCommandDelegate (typeof (EffectFactory), kCmdCmdSpawnEffectOnSummoner, new NetworkBehaviour.CmdDelegate (InvokeCmdCmdSpawnEffectOnSummoner));
            NetworkCRC.RegisterBehaviour("EffectFactory", 0);
        }

        static int kCmdCmdSpawnEffectOnPosition;
        static int kCmdCmdSpawnEffectOnSummoner;
        #endregion
    }
}
