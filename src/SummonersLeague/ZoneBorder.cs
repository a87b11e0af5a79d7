using System.Collections.Generic;
using UnityEngine;

namespace SummonersLeague
{
    /// <summary>
    /// The edge of one zone, or between two: drawn when exactly one of its zones is shown, so the
    /// borders outline the area a spell may be cast in.
    /// </summary>
    public class ZoneBorder : MonoBehaviour
    {
        [SerializeField]
        private List<MeshRenderer> zones = new List<MeshRenderer>();

        public void UpdateBorderStatus()
        {
            GetComponent<Renderer>().enabled = zones.FindAll(zone => zone.enabled).Count == 1;
        }
    }
}
