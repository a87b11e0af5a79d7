/*
 * The server copies the object's position into a synced field every frame, and each client eases
 * its own transform part of the way toward the last value it received.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace SummonersLeague.Creatures
{
    /// <summary>
    /// The server sends the object's position; the clients ease toward it.
    /// </summary>
    public class Object_SyncPosition : NetworkBehaviour
    {
        [SerializeField]
        protected float lerpRate = 15f;
        [SyncVar]
        private Vector3 syncPosition;

        private void Update()
        {
            if (isServer)
                SetSyncVar(transform.position, ref syncPosition, 1u);
            else
                transform.position = Vector3.Lerp(transform.position, syncPosition, Time.deltaTime * lerpRate);
        }

        public override bool OnSerialize(NetworkWriter writer, bool forceAll)
        {
            writer.Write(syncPosition);
            return true;
        }

        public override void OnDeserialize(NetworkReader reader, bool initialState)
        {
            syncPosition = reader.ReadVector3();
        }
    }
}
