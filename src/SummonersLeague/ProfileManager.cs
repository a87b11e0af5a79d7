using UnityEngine;
using UnityEngine.UI;
using SummonersLeague;
using SummonersLeague.Utils;

namespace SummonersLeague
{
    public class ProfileManager : MonoBehaviour
    {
        public Player player = new Player();
        [HideInInspector]
        public XMLParser xmlParser;
        [HideInInspector]
        public PlayerNetwork playerNet;
        [HideInInspector]
        public bool playerDeckLoaded = false;

        [HideInInspector]
        public bool LocalGame = false;
        public bool PlayerIsBot = false;
        public bool DeactivateEnemyBot = false;

        public static int MAX_CARDS_IN_DECK = 12;
        public static int MAX_CARDS_IN_HAND = 5;
        public static int GAME_TIME = 3;

        public static ProfileManager Instance { get; protected set; }

        void Awake()
        {
            Instance = this;

            General.GetHandleToComponent<XMLParser>(ref xmlParser, "ScriptManager");
            Application.targetFrameRate = 60;
            Screen.fullScreen = true;
        }

        void Start()
        {
#if ANALYTICS
            AnalyticsManager.Instance.LogEvent("Startup");
#endif
        }

        public void GetProfile()
        {
            player.playerName = PlayerPrefs.GetString("playername");
            player.teamName = PlayerPrefs.GetString("teamname");
            player.played = PlayerPrefs.GetInt("played");
            player.won = PlayerPrefs.GetInt("won");
            player.draws = PlayerPrefs.GetInt("draws");
            player.kills = PlayerPrefs.GetInt("kills");

            GetDeck();
        }

        public void GetDeck()
        {
            if (playerDeckLoaded)
                return;
            playerDeckLoaded = true;

            if (PlayerPrefs.GetString("deck") != string.Empty)
            {
                string[] stringVals;
                int val = -1;
                stringVals = PlayerPrefs.GetString("deck").Split(";".ToCharArray());

                for (int i = 0; i < stringVals.Length; i++)
                {
                    if (int.TryParse(stringVals[i], out val))
                    {
                        player.deck.Add(val);
                    }
                }
            }
        }

        public void SaveDeck()
        {
            string newSettingStr = string.Empty;
            for (int i = 0; i < player.deck.Count; i++)
            {
                newSettingStr += player.deck[i].ToString() + ";";
            }
            PlayerPrefs.SetString("deck", newSettingStr);
        }
    }

}
