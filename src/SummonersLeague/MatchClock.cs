using UnityEngine;

namespace SummonersLeague
{
    /// <summary>
    /// The match's clock. While enabled it counts the seconds played in Ticks; when StartTimeMin
    /// minutes have passed it stops and raises TimeUpCallback.
    /// </summary>
    public class MatchClock : MonoBehaviour
    {
        public int StartTimeMin;
        public int Ticks;
        public event System.Action TimeUpCallback;

        private float seconds;

        private void Awake()
        {
            StartTimeMin = ProfileManager.GAME_TIME;
        }

        private void Update()
        {
            seconds += Time.deltaTime;
            Ticks = (int)seconds;
            if (seconds >= StartTimeMin * 60)
            {
                enabled = false;
                if (TimeUpCallback != null) TimeUpCallback();
            }
        }
    }
}
