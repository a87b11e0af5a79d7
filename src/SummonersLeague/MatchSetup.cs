using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using ArenaHelper;
using SummonersLeague.Bot;
using System.Linq;
using SummonersLeague.Menu;
using SummonersLeague.Utils;

namespace SummonersLeague
{
    public class MatchSetup : MonoBehaviour
    {
        public struct BotSettings
        {
            public bool active;
            public float startMana;
            public float manaRate;
            public int health;
            public int opponentID;
            public Bot.Type botType;
            public int botWeightsID;
            private List<int> _deck;
            public List<int> Deck
            {
                get
                {
                    if (_deck == null)
                    {
                        _deck = new List<int>();
                    }
                    return _deck;
                }
                set
                {
                    _deck = value;
                }
            }
        }

        [SerializeField]
        private Menu.RewardBox rewardOverlay = null;

        [SerializeField]
        private RectTransform victoryScreen = null;

        [HideInInspector]
        public Bot.Opponent botOpponent;

        private List<int> matchRewards = new List<int>();

        public List<int> MatchRewards
        {
            get
            {
                return matchRewards;
            }
            set
            {
                matchRewards = new List<int>(value);
                RemoveAlreadyUnlockedSpells(ref matchRewards);
            }
        }

        public static MatchSetup Instance = null;

        public ArenaHelper.ArenaType Arena;
        private BotSettings botOpponentSettings;
        public BotSettings? BotOpponentSettings
        {
            get
            {
                return isSettingsSet ? botOpponentSettings : (BotSettings?)null;
            }
            set
            {
                if (value != null)
                {
                    this.botOpponentSettings = value.Value;
                }
                this.isSettingsSet = value != null;
            }
        }
        private bool isSettingsSet = false;

        public event System.Action OnMatchStartingCallback;
        public event System.Action OnMatchStartedCallback;
        public event Action<bool> OnMatchOverCallback;

        event System.Action _onMenuCallback;
        public event System.Action OnMenuCallback
        {
            add
            {
                _onMenuCallback += value;
                if (SceneManager.GetActiveScene().name == "menu")
                {
                    value();
                }
            }
            remove
            {
                _onMenuCallback -= value;
            }
        }

        private void Awake()
        {
            Instance = this;
        }

        void Start()
        {
            GameManager.SafeGetGameManager(SetupMatch);
            UnityEngine.SceneManagement.SceneManager.activeSceneChanged += OnSceneLoaded;
            UnitManager.NewSummonerCallback += OnNewSummoner;
        }

        public void OnSceneLoaded(Scene oldScene, Scene newScene)
        {
            if (SceneSwappedTo(oldScene, newScene, "menu"))
            {
                if (_onMenuCallback != null)
                {
                    _onMenuCallback();
                }
                GameManager.SafeGetGameManager(SetupMatch);
            }
            else if (SceneSwappedTo(oldScene, newScene, "match"))
            {
                MatchUIManager.SafeGetInstance(SetupMatchUI);
            }
        }

        private bool SceneSwappedTo(Scene oldScene, Scene newScene, string sceneName)
        {
            return newScene.name == sceneName && oldScene.name != sceneName;
        }

        private void SetupMatch(GameManager gm)
        {
            gm.BotSpawnedCallback += SetupBotOpponent;
            gm.MatchStartingCallback += OnMatchStarting;
            gm.MatchStartCallback += OnMatchStarted;
            gm.MatchResultCallback += OnMatchOver;
            gm.ArenaHelper.SetArena(Arena);
        }

        private void SetupMatchUI(MatchUIManager matchUIManager)
        {
            if (BotOpponentSettings != null)
            {
                matchUIManager.OpponentPreview.SetOpponentPreview(BotOpponentSettings.Value.opponentID, Menu.Map.Selected);
            }
        }

        private void SetupBotOpponent(Bot.Opponent bot)
        {
            if (isSettingsSet)
            {
                botOpponent = bot;
                bot.enabled = botOpponentSettings.active;
                bot.SetBot(botOpponentSettings.botType, botOpponentSettings.botWeightsID);
                var mana = bot.GetComponent<Mana>();
                mana.ManaRate = botOpponentSettings.manaRate;
                mana.StartMana = botOpponentSettings.startMana;
                var deck = bot.GetComponent<Deck>();
                deck.SpellDeck = botOpponentSettings.Deck;
            }
        }

        private void OnNewSummoner(Spell summoner)
        {
            //check if we are in the game
            if (ProfileManager.Instance != null && ProfileManager.Instance.playerNet != null)
            {
                if (summoner.clientID != ProfileManager.Instance.playerNet.netId.Value)
                {
                    if (isSettingsSet && botOpponentSettings.health > 0)
                        summoner.Health.MaxHealth = botOpponentSettings.health;
                    SummonerDesigner opponent = null;
                    if (General.GetComponent<SummonerDesigner, Spell>(ref opponent, summoner))
                        opponent.SetSummoner(botOpponentSettings.opponentID);
                }
                else
                {
                    SummonerDesigner player = null;
                    if (General.GetComponent<SummonerDesigner, Spell>(ref player, summoner))
                        player.SetSummoner(-1);
                }
            }
        }

        private void OnMatchStarting()
        {
            if (OnMatchStartingCallback != null)
            {
                OnMatchStartingCallback();
            }
        }

        private void OnMatchStarted()
        {
            if (OnMatchStartedCallback != null)
            {
                OnMatchStartedCallback();
            }
        }

        private void OnMatchOver(bool won)
        {
            BotOpponentSettings = null;
            GameManager.SafeGetGameManager(SetupMatch);
            if (OnMatchOverCallback != null)
            {
                OnMatchOverCallback(won);
            }

            bool hasMoreMatches;
            Menu.Map.OnMatchOver(won, out hasMoreMatches);

            if (won)
            {
                if (matchRewards.Count > 0)
                {
                    SaveRewards(matchRewards);
                    OnMenuCallback += DisplayRewardScreen;
                }
                else if (hasMoreMatches)
                {
                    OnMenuCallback += DisplayVictoryScreen;
                }
            }
        }

        private void DisplayRewardScreen()
        {
            OnMenuCallback -= DisplayRewardScreen;

            if (MatchRewards != null && MatchRewards.Count > 0)
            {
                Menu.RewardBox rewards = null;

                MainMenuManager.Instance.OpenOverlay(rewardOverlay.GetComponent<RectTransform>(), out rewards);
                rewards.SetOpponent(this.botOpponentSettings.opponentID);
                rewards.SetRewards(MatchRewards);
            }
        }

        [ContextMenu("ShowVictoryScreen")]
        public void DisplayVictory()
        {
            MainMenuManager.Instance.OpenOverlay(victoryScreen);
        }

        private void DisplayVictoryScreen()
        {
            OnMenuCallback -= DisplayVictoryScreen;
            MainMenuManager.Instance.OpenOverlay(victoryScreen);
        }

        private static void SaveRewards(List<int> rewards)
        {
            string settingStr = string.Empty;
            if (PlayerPrefs.HasKey("UnlockedSpells"))
            {
                settingStr = PlayerPrefs.GetString("UnlockedSpells");
            }
            else
            {
                settingStr = string.Empty;
            }

            List<string> cardStr = new List<string>();

            if (settingStr != string.Empty)
            {
                cardStr.Add(settingStr);
            }

            for (int i = 0; i < rewards.Count; i++)
            {
                cardStr.Add(rewards[i].ToString());
            }

            string separator = ", ";
            var newSetting = string.Join(separator, cardStr.ToArray());
            PlayerPrefs.SetString("UnlockedSpells", newSetting);
        }

        private static void RemoveAlreadyUnlockedSpells(ref List<int> matchRewards)
        {
            var unlcokedSpells = Deck.GetUnlockedSpells();
            if (unlcokedSpells != null)
            {
                for (int i = 0; i < unlcokedSpells.Count; i++)
                {
                    if (matchRewards.Contains(unlcokedSpells[i]))
                    {
                        matchRewards.Remove(unlcokedSpells[i]);
                    }
                }
            }
        }

        public static void UnlockAllSpellsUpToLastPlayedMatch()
        {
            var rewards = GetRewardsUpToMatch(Menu.Map.LastUnlocked);
            RemoveAlreadyUnlockedSpells(ref rewards);
            SaveRewards(rewards);
        }

        public static List<int> GetAllRewards()
        {
            return GetRewardsUpToMatch(Menu.Map.mapData.Count);
        }

        private static List<int> GetRewardsUpToMatch(int matchIndex)
        {
            List<int> rewards = new List<int>();
            for (int i = 0; i < Math.Min(matchIndex, Menu.Map.mapData.Count); i++)
            {
                for (int j = 0; j < Menu.Map.mapData[i].rewards.Count; j++)
                {
                    if (!rewards.Contains(Menu.Map.mapData[i].rewards[j]))
                    {
                        rewards.Add(Menu.Map.mapData[i].rewards[j]);
                    }
                }
            }
            return rewards;
        }

        public static void UnlockAllSpells()
        {
            var rewards = GetAllRewards();
            RemoveAlreadyUnlockedSpells(ref rewards);
            SaveRewards(rewards);
        }

        public static void StartLastUnlockedMatch()
        {
            Menu.Map.LoadPlayerPrefs();
            Menu.Map.SetMapSettings(Menu.Map.LastUnlocked);
            StartLocalMatch();
        }

        public static void StartLocalMatch()
        {
            //safety
            if (!XMLParser.Loaded)
                return;
            try
            {
                InitDeck();

#if ANALYTICS
                AnalyticsManager.Instance.LogEvent("StartLocalMatchButton");
#endif



                NetworkHUD.Instance.StartLocalGame();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        public static void StartMultiplayerMatch()
        {
            //safety
            if (!XMLParser.Loaded)
                return;
            try
            {
                InitDeck();

#if ANALYTICS
                AnalyticsManager.Instance.LogEvent("StartMultiplayerMatchButton");
#endif

                NetworkHUD.Instance.OnJoinButtonClick();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        protected static void InitDeck()
        {
            ProfileManager.Instance.GetDeck();
            Deck.MakeDeckWellFormed(ref ProfileManager.Instance.player.deck);
            ProfileManager.Instance.SaveDeck();
        }
    }
}
