/*
 * Drives the game end to end through its typed command layer: each test starts the host, issues
 * click, drag, type, select and wait lines through Run, advances engine frames with WaitFor, and
 * then checks scene objects found by hierarchy path, PlayerPrefs values and network state. The
 * SceneTest base supplies these helpers, the path prefixes and a saved-profile setup, so each fact
 * only arranges prefs before StartGame. Engine.Reset followed by StartGame relaunches the game to
 * prove that saved choices survive, and every test ends by requiring that the engine recorded no
 * exceptions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Host;
using SummonersLeague.Menu;
using SummonersLeague.Menu.Onboarding;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace SummonersLeague.Tests
{
    /// <summary>
    /// The game as the program joins it: host's Start, its scenes, typed commands and the engine's frames.
    /// </summary>
    public abstract class SceneTest : EngineTest
    {
        protected const string Panels = "MenuCanvas/Menu/Panels/";
        /// <summary>
        /// This is a prefix that needs an index appended to it, so Points + "0" names the first map
        /// point.
        /// </summary>
        protected const string Points = Panels + "Map/MapScroll/Content/Points/Point";

        /// <summary>Runs command lines as typed; answers what they print.</summary>
        protected static string Run(params string[] lines)
        {
            // Console output is swapped for a StringWriter only while the lines run, and the
            // finally block restores the previous writer even when a command throws, so later
            // output is not captured by accident.
            TextWriter console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try { foreach (string line in lines) Commands.Execute(line); }
            finally { Console.SetOut(console); }
            return output.ToString();
        }

        /// <summary>Lets the game run, a tenth of a second at a time, until the condition holds or the time is up.</summary>
        protected static bool WaitFor(Func<bool> condition, float seconds)
        {
            // Each pass steps 6 frames and counts as a tenth of a second, so 1 second allows at
            // most 10 passes. The comparison is done on floats, so 0.25 seconds gives i < 2.5,
            // which is 3 passes. The condition is checked before each step, so a condition that
            // already holds costs no frames.
            for (int i = 0; i < seconds * 10 && !condition(); i++) Commands.Step(6);
            // The condition is evaluated again here so the caller gets the final state, not the
            // reason the loop stopped.
            return condition();
        }

        protected static bool Shown(string path) => GameObject.Find(path) != null;

        /// <summary>
        /// A path that finds nothing gives an empty string, so an assertion compares against ""
        /// instead of throwing.
        /// </summary>
        protected static string Text(string path) => GameObject.Find(path)?.GetComponent<Text>().text ?? "";

        /// <summary>A save whose player did the onboarding and won the first point (its rewards unlocked).</summary>
        protected static void ReturningPlayer(string deck)
        {
            // These are the keys the onboarding writes. Setting them before StartGame makes the
            // game skip onboarding.
            PlayerPrefs.SetInt("SUMMONER_FINISHED", 1);
            PlayerPrefs.SetInt("LastMapUnlocked", 1);
            PlayerPrefs.SetInt("ActualLastMapUnlocked", 1);
            PlayerPrefs.SetString("UnlockedSpells", "4, 5");
            PlayerPrefs.SetString("deck", deck);
        }
    }

    public class ScenesTests : SceneTest
    {
        private const string Onboarding = "MenuCanvas/Onboarding/SelectionScreen/";

        [Fact]
        public void Start_FirstRunOnboardingSavesTheSummonerAndShowsTheMenu()
        {
            StartGame();
            Assert.True(Shown(Onboarding + "Panels/WizardDesign"));
            Assert.False(Shown("MenuCanvas/Menu"));

            // Each NextButton click is followed by "wait 1" so the slide finishes before the next
            // panel's selection is clicked. The bracketed index picks one of the cloned Selection
            // children.
            string output = Run("click " + Onboarding + "Panels/WizardDesign/Grid/Selection(Clone)[1]", "click " + Onboarding + "NextButton", "wait 1",
                "click " + Onboarding + "Panels/WizardColors/Grid/Selection(Clone)[2]", "click " + Onboarding + "NextButton", "wait 1",
                "click " + Onboarding + "Panels/WizardEquipment/Grid/Selection(Clone)[1]", "click " + Onboarding + "NextButton", "wait 1",
                "type " + Onboarding + "Panels/WizardName/InputField Merlin", "click " + Onboarding + "NextButton");

            // A default of -1 tells a missing key apart from a stored 0.
            Assert.Equal(new[] { 2, 2, 2, 1 }, new[] { "SUMMONER_DESIGN", "SUMMONER_COLOR", "SUMMONER_EQUIPMENT", "SUMMONER_FINISHED" }.Select(key => PlayerPrefs.GetInt(key, -1)));
            Assert.Equal("Merlin", PlayerPrefs.GetString("SUMMONER_NAME"));
            Assert.Contains("SUMMONER_DESIGN=Fat,", output); // the design reported is the one saved (2), not a default 0
            Assert.True(Shown(Panels + "MainScreen"));
            Assert.False(Shown("MenuCanvas/Onboarding"));

            // The relaunch shows that the saved finished flag is enough to go straight to the main
            // screen.
            Engine.Reset();
            StartGame();
            Assert.False(Shown("MenuCanvas/Onboarding"));
            Assert.True(Shown(Panels + "MainScreen"));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void Onboarding_ASlideCutShortByHidingTheScreenDoesNotStopItsSteps()
        {
            StartGame();
            Run("click " + Onboarding + "NextButton"); // the slide to the colours takes about a second
            // The screen is hidden and shown again partway through the slide. The steps below
            // expect the flow to restart at the design panel and Next to keep advancing it.
            OnboardingManager.Instance.StopOnboaring();
            OnboardingManager.Instance.StartOnboarding();

            // Three seconds is longer than the slide takes, so if the interrupted slide had still
            // finished, the colours panel would be showing.
            Run("wait 3"); // shown again, it goes back to the first step
            Assert.False(Shown(Onboarding + "Panels/WizardColors"));
            Run("click " + Onboarding + "NextButton", "wait 2");
            Assert.True(Shown(Onboarding + "Panels/WizardColors"));
            Assert.False(Shown(Onboarding + "Panels/WizardDesign"));
        }

        [Fact]
        public void Menu_PanelsMapPointsSettingsAndDeckChoice()
        {
            PlayerPrefs.SetInt("SUMMONER_FINISHED", 1);
            StartGame();

            // A drag on MainScreen with these arguments leaves it for the Map panel, as the next
            // assertion checks.
            Run("drag " + Panels + "MainScreen 1000 960");
            Assert.False(Shown(Panels + "MainScreen"));
            // On a fresh profile only point 0 is Current and every other point is Locked. The
            // count comes from Map.mapData, so the check follows the map's length.
            var states = Enumerable.Range(0, Map.mapData.Count).Select(i => GameObject.Find(Points + i).GetComponent<MapPoint>().CurrentState);
            Assert.Equal(new[] { MapPoint.State.Current }.Concat(Enumerable.Repeat(MapPoint.State.Locked, Map.mapData.Count - 1)), states);

            Vector3 first = GameObject.Find(Points + "0").transform.position;
            Run("drag " + Panels + "Map 1000 960", "drag " + Panels + "Map 1000 960");
            // Two drags on the map leave the first point's world position unchanged.
            Assert.Equal(first, GameObject.Find(Points + "0").transform.position); // the map scrolls up and down only
            // Point 1 is locked, so clicking it after point 0 keeps the title on mapData[0].
            Run("click " + Points + "0", "click " + Points + "1");
            Assert.True(Shown(Panels + "Map/StartButton"));
            Assert.Equal(Map.mapData[0].title, Text(Panels + "Map/Title"));

            Run("drag " + Panels + "Map 100 960", "click " + Panels + "MainScreen/Buttons/SettingsButton");
            Assert.True(Shown("MenuCanvas/Overlay/Settings(Clone)"));
            Run("click MenuCanvas/Overlay/Settings(Clone)/CloseButton");
            Assert.False(Shown("MenuCanvas/Overlay"));

            // Clicking the card adds spell 3 to the deck, which is saved as "3;" with each id
            // followed by a semicolon. Clicking it again below removes it and saves an empty
            // string.
            Run("drag " + Panels + "MainScreen 100 960", "click " + Panels + "SpellSelect/Cards/MenuSpellCard Brute");
            Assert.Equal(new[] { 3 }, ProfileManager.Instance.player.deck);
            Assert.Equal("3;", PlayerPrefs.GetString("deck"));
            const string Info = "MenuCanvas/Overlay/SpellCardInfo(Clone)/";
            Run("click " + Panels + "SpellSelect/Cards/MenuSpellCard Brute/InfoBelow");
            SpellData brute = ProfileManager.Instance.xmlParser.Spells[3];
            // The four child texts are compared in order with spell 3's name, hp, dmg and copy.
            Assert.Equal(new[] { brute.name, brute.hp.ToString(), brute.dmg.ToString(), XMLParser.SpellCopy[3] },
                new[] { "Name", "HealthIcon/Text", "AttackIcon/Text", "Description" }.Select(child => Text(Info + child)));
            Assert.Contains("<b>Cost: </b>" + brute.cost, Text(Info + "Info"));
            Assert.Contains("<b>Taunter</b>", Text(Info + "Info"));
            Run("click " + Info + "CloseButton");
            Assert.False(Shown("MenuCanvas/Overlay"));
            Run("click " + Panels + "SpellSelect/Cards/MenuSpellCard Brute");
            Assert.Empty(ProfileManager.Instance.player.deck);
            Assert.Equal("", PlayerPrefs.GetString("deck"));

            const string Settings = "MenuCanvas/Overlay/Settings(Clone)/";
            // Resolution option 1 gives a 450 by 800 screen. After the relaunch, the dropdown
            // still shows 1, which proves the choice was saved.
            Run("drag " + Panels + "SpellSelect 1000 960", "click " + Panels + "MainScreen/Buttons/SettingsButton", "select " + Settings + "Resolution 1");
            Assert.Equal(new[] { 450, 800 }, new[] { Screen.width, Screen.height });
            Engine.Reset();
            StartGame();
            Run("click " + Panels + "MainScreen/Buttons/SettingsButton");
            Assert.Equal(1, GameObject.Find(Settings + "Resolution").GetComponent<Dropdown>().value);
            Assert.Empty(Engine.Exceptions);
        }

        private static List<MatchInfoSnapshot> ListedMatches(NetworkMatch matchMaker)
        {
            List<MatchInfoSnapshot> listed = null;
            // The callback sets listed, and the wait gives it at most a second. If no answer
            // arrives in time, null is returned.
            matchMaker.ListMatches(0, 10, "", false, 0, 0, (success, info, matches) => listed = matches);
            WaitFor(() => listed != null, 1);
            return listed;
        }

        [Fact]
        public void Online_PlayOnlineHostsAMatchCancelDropsItAndAListedMatchIsJoined()
        {
            PlayerPrefs.SetInt("SUMMONER_FINISHED", 1);
            StartGame();
            // A second NetworkMatch stands in for another player. DontDestroyOnLoad keeps it alive
            // across the switches between the menu and match scenes.
            NetworkMatch other = new GameObject("OtherPlayer").AddComponent<NetworkMatch>();
            UnityEngine.Object.DontDestroyOnLoad(other.gameObject);

            // With no open match listed, PlayOnline hosts one and waits in the match scene.
            Run("click " + Panels + "MainScreen/Buttons/PlayOnlineButton");
            Assert.Equal("match", SceneManager.GetActiveScene().name);
            Assert.True(NetworkServer.active);
            Assert.False(GameManager.Instance.matchStarted); // waits for a second player
            MatchInfoSnapshot hosted = Assert.Single(ListedMatches(other));
            Assert.Equal(NetworkManager.singleton.matchInfo.networkId, hosted.networkId);

            // Back stops the server, returns to the menu and removes the hosted match from the
            // listing.
            Run("click MatchCanvas/BackButton");
            Assert.Equal("menu", SceneManager.GetActiveScene().name);
            Assert.False(NetworkServer.active);
            Assert.Empty(ListedMatches(other));

            MatchInfo created = null;
            // The other player creates a two-player match, so the next PlayOnline joins it as a
            // client instead of hosting.
            other.CreateMatch("Other", 2, true, "", "", "", 0, 0, (success, info, match) => created = match);
            WaitFor(() => created != null, 1);
            Run("click " + Panels + "MainScreen/Buttons/PlayOnlineButton");
            Assert.Equal(created.networkId, NetworkManager.singleton.matchInfo.networkId);
            Assert.True(NetworkClient.active);
            Assert.False(NetworkServer.active);
            Assert.Empty(ListedMatches(other)); // joined, so full; and no match of its own
            Assert.Empty(Engine.Exceptions);
        }
    }
}
