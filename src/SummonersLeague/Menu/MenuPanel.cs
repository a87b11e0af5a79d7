/*
 * Tags a menu screen with a type. Each time the screen is enabled it reports that type's name to
 * analytics when a manager exists, and runs any handlers waiting for its next activation.
 */
using UnityEngine;
using System;

namespace SummonersLeague.Menu
{
    [RequireComponent(typeof(RectTransform))]
    public class MenuPanel : MonoBehaviour 
    {
        private RectTransform myRect = null;
        public RectTransform Rect { get { return myRect; } }

        public enum Type
        {
            None = 0,
            Shop = 1,
            Map = 2,
            MainScreen = 3,
            SpellSelect = 4,
            Academy = 5
        }
        public Type panelType = MenuPanel.Type.MainScreen;

        /// <summary>
        /// One-shot: OnEnable clears it after firing, so handlers added now run on the next
        /// activation only.
        /// </summary>
        public event System.Action OnMenuPanelActivated;

        private void Awake()
        {
            myRect = GetComponent<RectTransform>();
        }

        private void OnEnable()
        {
            if (AnalyticsManager.Instance != null)
            {
                AnalyticsManager.Instance.SetScreen(panelType.ToString());
            }

            if (OnMenuPanelActivated != null)
            {
                OnMenuPanelActivated.Invoke();
                OnMenuPanelActivated = null;
            }
        }
    }
}
