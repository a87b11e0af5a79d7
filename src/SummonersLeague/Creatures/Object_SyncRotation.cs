/*
 * The server copies the object's rotation into a synced field every frame, and each client turns
 * its own transform part of the way toward the last value it received.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace SummonersLeague.Creatures
{
    /// <summary>
    /// The server sends the object's rotation; the clients turn toward it.
    /// </summary>
    public class Object_SyncRotation : NetworkBehaviour
    {
        [SerializeField]
        protected float lerpRate = 15f;
        [SyncVar]
        private Quaternion syncRotation;

        private void Update()
        {
            if (isServer)
                SetSyncVar(transform.rotation, ref syncRotation, 1u);
            else
                transform.rotation = Quaternion.Slerp(transform.rotation, syncRotation, Time.deltaTime * lerpRate);
        }

        public override bool OnSerialize(NetworkWriter writer, bool forceAll)
        {
            // Always writes one quaternion and returns true, and OnDeserialize reads exactly this
            // layout.
            writer.Write(syncRotation);
            return true;
        }

        public override void OnDeserialize(NetworkReader reader, bool initialState)
        {
            syncRotation = reader.ReadQuaternion();
        }
    }
}
