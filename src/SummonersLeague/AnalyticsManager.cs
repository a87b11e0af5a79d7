/*
 * Passes the game's events and screen names straight to Firebase Analytics, through whichever
 * instance last ran Awake.
 */
using Firebase.Analytics;
using UnityEngine;

namespace SummonersLeague
{
    /// <summary>
    /// Forwards the game's events and screen names to Firebase Analytics.
    /// </summary>
    public class AnalyticsManager : MonoBehaviour
    {
        public static AnalyticsManager Instance { get; protected set; }

        private void Awake()
        {
            // Each Awake overwrites Instance, so the most recently awakened instance wins.
            Instance = this;
        }

        public void LogEvent(string eventName)
        {
            FirebaseAnalytics.LogEvent(eventName);
        }

        public void LogEvent(string eventName, string parameterName, int parameterValue)
        {
            FirebaseAnalytics.LogEvent(eventName, parameterName, parameterValue);
        }

        public void LogEvent(string eventName, params Parameter[] parameters)
        {
            FirebaseAnalytics.LogEvent(eventName, parameters);
        }

        public void SetScreen(string screenName)
        {
            // Null is passed as the screen class, so only the name is sent.
            FirebaseAnalytics.SetCurrentScreen(screenName, null);
        }
    }
}
