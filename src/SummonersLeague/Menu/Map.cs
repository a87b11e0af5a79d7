/*
 * Drives the single-player campaign map screen. Campaign progress lives in static fields that
 * outlive any one screen instance, and it is loaded and saved through PlayerPrefs. When a point is
 * chosen, its rewards, bot settings and arena are pushed into MatchSetup. MapPoint children are
 * matched to mapData entries by index, and each point is shown as Locked, Unlocked or Current
 * against lastUnlocked. OnMatchOver advances progress, and clearing the final point for the first
 * time opens a second difficulty level. SetDifficultyLevel rewrites lastUnlocked and selected,
 * then raises OnDifficultyLevelUpdated so the live Map restates its points.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

using SummonersLeague.Utils;

namespace SummonersLeague.Menu
{
public class Map : MonoBehaviour {

#region Connections
    [SerializeField]
    private ScrollRect mapScroll = null;
    [SerializeField]
    private RectTransform mapScrollContent = null;
    [SerializeField]
    private GameObject mapPointsParent = null;
    [SerializeField]
    private Text mapTitle = null;
    [SerializeField]
    private RectTransform startButton = null;
    [SerializeField]
    private Image opponentPicture = null;
    [SerializeField]
    private RectTransform selectedAnimation = null;
#endregion
    /// <summary>
    /// Set at the end of Start. OnEnable also runs before Start on first activation, so until this
    /// is set it skips scrolling while mapPoints is still empty.
    /// </summary>
    private bool initialized = false;

    // Singleton
	public static Map Instance = null;

    /// <summary>
    /// Indexed the same way as the MapPoint children under mapPointsParent: entry i holds the
    /// title, rewards, arena and bot settings of point i.
    /// </summary>
    public static List<MapData> mapData = new List<MapData>();
    /// <summary>
    /// Searched by id in SetOpponent to choose the opponent portrait.
    /// </summary>
    public static List <OpponentData> opponents = new List<OpponentData>();
    /// <summary>
    /// Index of the chosen point; being static, it survives the map screen being destroyed and
    /// rebuilt.
    /// </summary>
    private static int selected = 0;
    public static int Selected{ get {return selected;}}
    
    /// <summary>
    /// Highest point reachable at the current difficulty: points below it show as Unlocked, it
    /// shows as Current, and later ones as Locked.
    /// </summary>
    private static int lastUnlocked = 0;
    public static int LastUnlocked
    {
        get 
        {
            // The player prefs should have been loaded when the 'Map' screen was first visited.
            // If it wasn't loaded for some reason, we load it here.
            if (!playerPrefsLoaded){
                LoadPlayerPrefs();
            }

            return lastUnlocked;
        }
    }
    /// <summary>
    /// Once true, clearing the final point no longer unlocks the difficulty level or queues the
    /// notice again; it is saved with the rest of the progress.
    /// </summary>
    private static bool victoryScreenShowed = false;

    private static bool playerPrefsLoaded = false;
    /// <summary>
    /// Static, so Start loads PlayerPrefs only for the first Map of a run.
    /// </summary>
    private static bool firstLoad = true;

    #region DifficultyLevel
    /// <summary>
    /// Only 0 and 1 are ever written here; ToggleDifficultyLevel cycles through 0 up to this value.
    /// </summary>
    private static int lastUnlockedDifficultyLevel = 0;
    public static int LastUnlockedDifficultyLevel
    {
        get
        {
            return lastUnlockedDifficultyLevel;
        }
    }
    /// <summary>
    /// The level being viewed; it is not saved, and each Start resets it to the highest unlocked
    /// level.
    /// </summary>
    private static int currentDifficultyLevel = 0;
    /// <summary>
    /// Progress at the highest unlocked difficulty. lastUnlocked is copied from it whenever that
    /// level is chosen; at lower levels lastUnlocked is set to the last point instead.
    /// </summary>
    private static int actualLastUnlocked = 0;
    public static System.Action OnDifficultyLevelUpdated = null;
    #endregion

    private List<MapPoint> mapPoints = new List<MapPoint>();

    private void Awake()
    {
        Instance = this;

        // Paired with the removal in OnDestroy so the static event never calls into a destroyed
        // Map.
        OnDifficultyLevelUpdated += UpdateMapPointStates;
    }

    private void OnDestroy()
    {
        Instance = null;

        OnDifficultyLevelUpdated -= UpdateMapPointStates;
    }

	private void Start () 
	{
        startButton.gameObject.SetActive(false);
        selectedAnimation.gameObject.SetActive(false);

        if (firstLoad)
        {
            LoadPlayerPrefs();
            firstLoad = false;
        }

        // The hierarchy order of the children decides which mapData entry each point stands for.
        mapPoints = mapPointsParent.GetComponentsInChildren<MapPoint>().ToList();

        for (var i = 0; i < mapPoints.Count; i++)
        {
            mapPoints[i].OnClickCallback += OnMapPointPressed;
            // Any press on a point hides the start button; the click callback may then show it
            // again.
            mapPoints[i].OnPressedCallback += HideStartButton;

            if (i == lastUnlocked)
            {
                mapPoints[i].CurrentState = MapPoint.State.Current;
            }
            else if (i < lastUnlocked)
            {
                mapPoints[i].CurrentState = MapPoint.State.Unlocked;
            }
            else
            {
                mapPoints[i].CurrentState = MapPoint.State.Locked;
            }
        }

        // Starts at the highest unlocked level, which also moves selected to lastUnlocked and
        // refreshes the point states through OnDifficultyLevelUpdated.
        SetDifficultyLevel(lastUnlockedDifficultyLevel);

        initialized = true;

        ScrollToSelected();
	}

    private void OnEnable()
    {
        if (initialized)
        {
            ScrollToSelected();
        }
    }

    private void UpdateMapPointStates()
    {
        for (var i = 0; i < mapPoints.Count; i++)
        {
            if (i == lastUnlocked)
            {
                mapPoints[i].CurrentState = MapPoint.State.Current;
            }
            else if (i < lastUnlocked)
            {
                mapPoints[i].CurrentState = MapPoint.State.Unlocked;
            }
            else
            {
                mapPoints[i].CurrentState = MapPoint.State.Locked;
            }
        }
    }

    private void OnMapPointPressed(MapPoint mapPoint) 
    {
        var lastSelected = selected;

        for (var i = 0; i < mapPoints.Count; i++) 
        {
            // A point outside the list leaves selected unchanged.
            if (mapPoints[i] == mapPoint) { selected = i; break; }
        }

        UpdateSelected(selected);


        // Pressing a different point always shows the start button; pressing the same point again
        // toggles it, so a second tap hides it.
        bool active = true;
        if (lastSelected == selected)
        {
            active = !startButton.gameObject.activeSelf;
        }

        startButton.gameObject.SetActive(active);
        selectedAnimation.gameObject.SetActive(active);

        // The highlight follows the pressed point even while it is being hidden, scaled by that
        // point's own factor.
        selectedAnimation.position = mapPoint.transform.position; 
        selectedAnimation.localScale = Vector3.one * mapPoint.SelectedAnimationScale;
    }

    public void OnStartButtonPressed()
    {
        // Reapplies the selected point's settings so MatchSetup reflects the current difficulty,
        // for example after a toggle since the point was pressed.
        UpdateSelected(selected);

		MatchSetup.StartLocalMatch ();
    }

    public void HideStartButton()
    {
        startButton.gameObject.SetActive(false);
        selectedAnimation.gameObject.SetActive(false);

        mapTitle.text = string.Empty;
    }

    /// <summary>
    /// Only a win on the Current point (selected == lastUnlocked) advances progress; other results
    /// are only logged. lastPointCleared comes back true only on the first clear of the final
    /// point.
    /// </summary>
    public static void OnMatchOver(bool won, out bool lastPointCleared)
    { 
        lastPointCleared = false;

        AnalyticsManager.Instance.LogEvent("MatchOver", "Victory", won ? 1 : 0);
        AnalyticsManager.Instance.LogEvent("MatchOver_" + selected.ToString(), "Victory", won ? 1 : 0);

        if (won)
        {
            if (selected == lastUnlocked)
            {
                AnalyticsManager.Instance.LogEvent("MatchCleared_" + selected.ToString());

                bool lastPoint;
                // lastPoint is true when the win was on the final point and lastUnlocked was
                // clamped back onto it.
                UnlockNext(out lastPoint);

                if (lastPoint)
                {
                    // Example with 10 points: clearing point 9 while victoryScreenShowed is false
                    // makes this true.
                    lastPointCleared = (mapData.Count - 1 == selected && !victoryScreenShowed);

                    if (lastPointCleared)
                    {
                        // Unlocks level 1 with its progress at point 1; SetDifficultyLevel(1) then
                        // copies that into lastUnlocked and selected.
                        lastUnlockedDifficultyLevel = 1;
                        actualLastUnlocked = 1;

                        SetDifficultyLevel(lastUnlockedDifficultyLevel);

                        victoryScreenShowed = true;

                        // Queues a notice on the map panel that shows the Difficulty text from
                        // XMLParser.Copy.
                        MainMenuManager.SafeGetInitializedInstance(
                            mainMenuManager =>
                            {
                                mainMenuManager.AddNotification(
                                    MenuPanel.Type.Map, 
                                    () => 
                                    { 
                                        InfoScreen.Instance.ShowInformation(XMLParser.Copy["Difficulty"]); 
                                    });
                            });

                        SavePlayerPrefs();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Example with 10 points: lastUnlocked 4 becomes 5, while 9 becomes 10, which is past the end,
    /// so lastPoint is set and it is clamped back to 9. With an empty mapData nothing changes.
    /// </summary>
    private static void UnlockNext(out bool lastPoint)
    {
        lastPoint = false;

        if (lastUnlocked < mapData.Count)
        {
            lastUnlocked++;

            if (lastUnlocked >= mapData.Count)
            {
                lastPoint = true;

                lastUnlocked = mapData.Count - 1;
            }

            // Progress earned at a lower difficulty does not reach the stored progress of the
            // highest level.
            if (currentDifficultyLevel == lastUnlockedDifficultyLevel)
            {
                actualLastUnlocked = lastUnlocked;
            }

            SavePlayerPrefs();
        }
    }

    /// <summary>
    /// Runs from the component's context menu in the Inspector. Leaving victoryScreenShowed false
    /// means clearing the last point still triggers the difficulty unlock.
    /// </summary>
    [ContextMenu("UnlockAllUntilLastMap")]
    public void UnlockAllUntilLastMap()
    {
        lastUnlockedDifficultyLevel = 0;
        lastUnlocked = mapData.Count - 1;
        actualLastUnlocked = mapData.Count - 1;

        victoryScreenShowed = false;

        SavePlayerPrefs();
    }

    /// <summary>
    /// Opens every point and level 1, and marks the victory notice as shown so OnMatchOver never
    /// queues it.
    /// </summary>
    public static void UnlockAll()
    {
        lastUnlockedDifficultyLevel = 1;
        lastUnlocked = mapData.Count - 1;
        actualLastUnlocked = mapData.Count - 1;

        victoryScreenShowed = true;

        SavePlayerPrefs();
    }

    /// <summary>
    /// An out-of-range index clears the title and bot settings and hides the start controls instead
    /// of reading mapData.
    /// </summary>
    private void UpdateSelected(int selected)
    {
        if (selected >= 0 && selected < mapData.Count)
        {
            mapTitle.text = mapData[selected].title;

            MapData data = mapData[selected];

            SetOpponent(data.botSettings.opponentID);

            SetMapSettings(selected);
        }
        else
        {
            mapTitle.text = string.Empty;

            MatchSetup.Instance.BotOpponentSettings = null;

            selectedAnimation.gameObject.SetActive(false);
            startButton.gameObject.SetActive(false);
        }
    }
		
	/// <summary>
	/// Static so it works without a Map instance. With an empty mapData the clamp range is 0 to -1,
	/// which turns a non-negative matchID into -1, so the guard skips everything.
	/// </summary>
	public static void SetMapSettings (int matchID) 
	{
        matchID = Mathf.Clamp(matchID, 0, mapData.Count - 1);

		if (matchID >= 0)
		{
            MatchSetup.BotSettings botSettings = mapData[matchID].botSettings;
            
            if (currentDifficultyLevel > 0)
            {
                // Above level 0 the bot's mana rate moves a quarter of the way toward 1: 0.5
                // becomes 0.625, 1 stays 1, and 2 becomes 1.75.
                botSettings.manaRate = 0.75f * botSettings.manaRate + 0.25f;
            }

			MatchSetup.Instance.MatchRewards = mapData [matchID].rewards;
            MatchSetup.Instance.BotOpponentSettings = botSettings;
			MatchSetup.Instance.Arena = mapData [matchID].arenaType;
		}
	}

    /// <summary>
    /// Uses the first opponent with a matching id; if none matches, or no sprite exists for its
    /// picture_id, the previous portrait stays.
    /// </summary>
    private void SetOpponent(int opponentID)
    {
        for (int i = 0; i < opponents.Count; i++) 
		{
            if (opponents [i].id == opponentID)
            {
                if (ResourceManager.Instance.OpponentSprites.ContainsKey(opponents [i].picture_id))
                {
                    opponentPicture.sprite = ResourceManager.Instance.OpponentSprites [opponents [i].picture_id];
                }

                break;
            }
        }
    }

    /// <summary>
    /// Centres the selected point vertically, with scrollableHeight being the content height minus
    /// the viewport height. Example: content 3000 and viewport 1000 give 2000, so a point at local
    /// y -500 yields (-500 + 1000) / 2000 = 0.25, and y 0 yields 0.5. A zero height divides by 1
    /// instead.
    /// </summary>
    private void ScrollToSelected()
    {
        if (mapPoints.Count <= 0) { return; }

        // The clamped value is written back to the shared selected index.
        selected = Mathf.Clamp(selected, 0, mapPoints.Count - 1);

        float positionY = mapPoints[selected].transform.localPosition.y;

        float scrollableHeight = mapScrollContent.rect.height;
        RectTransform scrollRect = mapScroll.GetComponent<RectTransform>();
        scrollableHeight -= scrollRect.rect.height;

        mapScroll.normalizedPosition = new Vector2
        (
            mapScroll.normalizedPosition.x, 
            Mathf.Clamp01((positionY + scrollableHeight / 2f) / (scrollableHeight != 0 ? scrollableHeight : 1)
        ));
    }

    /// <summary>
    /// At the highest unlocked level the stored progress returns; at any lower level every point is
    /// open. Either way, selected jumps to lastUnlocked.
    /// </summary>
    private static void SetDifficultyLevel(int level)
    {
        level = Mathf.Clamp(level, 0, lastUnlockedDifficultyLevel);

        currentDifficultyLevel = level;

        // Reset unlocked points and selected point
        if (currentDifficultyLevel == lastUnlockedDifficultyLevel)
        {
            lastUnlocked = actualLastUnlocked;

            selected = lastUnlocked;
        }
        else
        {
            lastUnlocked = mapData.Count - 1;
            selected = lastUnlocked;
        }

        if (OnDifficultyLevelUpdated != null)
        {
            OnDifficultyLevelUpdated.Invoke();
        }
    }

	public void ToggleDifficultyLevel()
    {
        if (lastUnlockedDifficultyLevel > 0)
        {
            // With level 1 unlocked, this alternates 0, 1, 0.
            SetDifficultyLevel((currentDifficultyLevel + 1) % (lastUnlockedDifficultyLevel + 1));
        }
    }

    /// <summary>
    /// A missing key leaves that field as it is, so a fresh install keeps the zero defaults.
    /// </summary>
    public static void LoadPlayerPrefs()
    {
        if (PlayerPrefs.HasKey("LastMapUnlocked"))
        {
            lastUnlocked = PlayerPrefs.GetInt("LastMapUnlocked");
            selected = lastUnlocked;
        }

        if (PlayerPrefs.HasKey("ActualLastMapUnlocked"))
        {
            actualLastUnlocked = PlayerPrefs.GetInt("ActualLastMapUnlocked");
        }

        // actualLastUnlocked must already be read here, because this call, always at the highest
        // level, overwrites lastUnlocked and selected with it.
        if (PlayerPrefs.HasKey("LastDifficultyLevelUnlocked"))
        {
            lastUnlockedDifficultyLevel = PlayerPrefs.GetInt("LastDifficultyLevelUnlocked");

            SetDifficultyLevel(lastUnlockedDifficultyLevel);
        }

        if (PlayerPrefs.HasKey("VictoryScreenShowed"))
        {
            victoryScreenShowed = PlayerPrefs.GetInt("VictoryScreenShowed") > 0;
        }

        playerPrefsLoaded = true;
    }
    
    /// <summary>
    /// Stores progress only; selected and currentDifficultyLevel are not written.
    /// </summary>
    private static void SavePlayerPrefs()
    {
        PlayerPrefs.SetInt("LastMapUnlocked", lastUnlocked);
        PlayerPrefs.SetInt("ActualLastMapUnlocked", actualLastUnlocked);

        PlayerPrefs.SetInt("LastDifficultyLevelUnlocked", lastUnlockedDifficultyLevel);
        PlayerPrefs.SetInt("VictoryScreenShowed", victoryScreenShowed ? 1 : 0);
    }

    /// <summary>
    /// Data for one map point, kept at the same index as its MapPoint.
    /// </summary>
    public struct MapData
    {
        public string title;
        public List<int> rewards;
        public ArenaHelper.ArenaType arenaType;
		public MatchSetup.BotSettings botSettings;
    }

    /// <summary>
    /// picture_id is the key into ResourceManager.Instance.OpponentSprites.
    /// </summary>
    public struct OpponentData
    {
        public int id;
        public string name;
        public int picture_id;
        public int texture_id;
    }
};
}
