// The start of the game: does the engine's part and no more. Builds the persistent objects and the prefabs, registers
// the "menu" and "match" scene builders, loads "menu", then runs frames at 60 per second while it reads typed
// commands (standard input, or the file given as the first argument). PlayerPrefs live in the current directory.
using System;
using System.IO;
using SummonersLeague;
using SummonersLeague.Menu;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using static Host.Build;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Start();
            Commands.Run(args.Length > 0 ? new StreamReader(args[0]) : Console.In);
            return 0;
        }

        /// <summary>Everything up to the loaded "menu" scene, before the first frame.</summary>
        public static void Start()
        {
            Commands.Reset();
            // A phone held upright.
            Screen.width = 1080;
            Screen.height = 1920;

            var scripts = Root("ScriptManager", typeof(XMLParser), typeof(ProfileManager), typeof(ResourceManager), typeof(AnalyticsManager), typeof(MatchSetup), typeof(SpriteManager));
            UnityEngine.Object.DontDestroyOnLoad(scripts);
            // XMLParser reads the data in its Awake; the unit prefabs are made from it.
            Activate(scripts);
            Prefabs.Create(scripts.GetComponent<XMLParser>());
            Fields(scripts.GetComponent<MatchSetup>(), "rewardOverlay", Prefabs.RewardBox.GetComponent<RewardBox>(), "victoryScreen", Prefabs.Victory.transform);

            var network = Root("NetworkManager", typeof(NetworkManager), typeof(NetworkHUD));
            Fields(network.GetComponent<NetworkManager>(), "playerPrefab", Prefabs.Player, "onlineScene", "match", "offlineScene", "menu");
            network.GetComponent<NetworkHUD>().netManager = network.GetComponent<NetworkManager>();
            var events = Root("EventSystem", typeof(EventSystem), typeof(Commands));
            UnityEngine.Object.DontDestroyOnLoad(events);
            Activate(network, events);

            SceneManager.RegisterScene("menu", Scenes.Menu);
            SceneManager.RegisterScene("match", Scenes.Match);
            SceneManager.LoadScene("menu");
        }
    }
}
