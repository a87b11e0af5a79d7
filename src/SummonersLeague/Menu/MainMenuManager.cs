using System.Collections.Generic;
using UnityEngine;

namespace SummonersLeague.Menu
{
    /// <summary>
    /// Shows one menu panel at a time, ordered by MenuPanel.Type, and opens pop-ups on the overlay.
    /// </summary>
    public class MainMenuManager : MonoBehaviour
    {
#region Connections
        [SerializeField]
        private List<MenuPanel> panels = new List<MenuPanel>();
        [SerializeField]
        private MenuPanel.Type startPanel = MenuPanel.Type.MainScreen;
        [SerializeField]
        private Overlay overlay = null;
#endregion

        public static MainMenuManager Instance { get; protected set; }

        /// <summary>
        /// Callers that asked before the manager was initialized; run once by Start.
        /// </summary>
        private static System.Action<MainMenuManager> onInitialized;
        private bool initialized = false;
        private int currentPanel = -1;

        private void Awake()
        {
            Instance = this;
        }

        private void Start()
        {
            panels.Sort((a, b) => a.panelType.CompareTo(b.panelType));
            ShowPanel(panels.FindIndex(panel => panel.panelType == startPanel));

            initialized = true;
            if (onInitialized != null)
            {
                System.Action<MainMenuManager> callbacks = onInitialized;
                onInitialized = null;
                callbacks(this);
            }
        }

        private void OnDestroy()
        {
            if (Instance == this)
                Instance = null;
        }

        public static void SafeGetInitializedInstance(System.Action<MainMenuManager> callback)
        {
            if (Instance != null && Instance.initialized)
                callback(Instance);
            else
                onInitialized += callback;
        }

        /// <summary>
        /// Moves to the panel on the left (the previous type) or on the right; nothing moves past
        /// the ends or while an overlay is open.
        /// </summary>
        public void SwapPanel(bool toLeft)
        {
            if (Overlay.IsOpen)
                return;

            ShowPanel(Mathf.Clamp(currentPanel + (toLeft ? -1 : 1), 0, panels.Count - 1));
        }

        private void ShowPanel(int index)
        {
            currentPanel = index;
            for (int i = 0; i < panels.Count; i++)
            {
                panels[i].gameObject.SetActive(i == index);
            }
        }

        /// <summary>
        /// The notification runs the next time that panel is shown.
        /// </summary>
        public void AddNotification(MenuPanel.Type panelType, System.Action notification)
        {
            MenuPanel panel = panels.Find(p => p.panelType == panelType);
            if (panel != null)
                panel.OnMenuPanelActivated += notification;
        }

        /// <summary>
        /// Shows a copy of the given prefab on the overlay; CloseOverlay destroys it again.
        /// </summary>
        public RectTransform OpenOverlay(RectTransform overlayPrefab)
        {
            RectTransform child = Instantiate(overlayPrefab);
            overlay.Show(child);
            child.gameObject.SetActive(true);
            return child;
        }

        public void OpenOverlay<T>(RectTransform overlayPrefab, out T component) where T : Component
        {
            component = OpenOverlay(overlayPrefab).GetComponent<T>();
        }

        public void CloseOverlay()
        {
            overlay.Close();
        }
    }
}
