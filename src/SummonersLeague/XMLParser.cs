using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using SummonersLeague.Menu;
using SummonersLeague.Onboarding.Tutorial;

namespace SummonersLeague
{
    /// <summary>
    /// Reads the game's data from Resources on Awake: the spells and match settings, the campaign
    /// map with its opponents, tutorial texts and bot weights, and the copy texts.
    /// </summary>
    public class XMLParser : MonoBehaviour
    {
        public static bool Loaded = false;
        public static Dictionary<string, string> Copy = new Dictionary<string, string>();
        public static Dictionary<int, string> SpellCopy = new Dictionary<int, string>();

        public Dictionary<int, SpellData> Spells = new Dictionary<int, SpellData>();

        void Awake()
        {
            Loaded = false;

            Spells.Clear();
            SpellParser.ParseXMLDocument(Load("spells"), ref Spells);

            // MapParser appends, so a second load starts from empty lists.
            Map.mapData.Clear();
            Map.opponents.Clear();
            TutorialHandler.tutorialTexts.Clear();
            MapParser.ParseMapXML(Load("map"), ref Map.mapData, ref TutorialHandler.tutorialTexts, ref Map.opponents);

            List<string> matchTutorial;
            TutorialPanel.tutorialTexts = TutorialHandler.tutorialTexts.TryGetValue(TutorialManager.TutorialLevel.DRAG_TUTORIAL, out matchTutorial) ? matchTutorial : new List<string>();

            Copy.Clear();
            SpellCopy.Clear();
            ParseCopy(Load("copy"));

            Loaded = true;
        }

        public Dictionary<int, SpellData> GetSpells()
        {
            return Spells;
        }

        private static XmlDocument Load(string resourceName)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(Resources.Load<TextAsset>(resourceName).text);
            return xmlDoc;
        }

        /// <summary>
        /// "text" elements are keyed by their "key" attribute, "spell" elements by their "id".
        /// </summary>
        private static void ParseCopy(XmlDocument xmlDoc)
        {
            foreach (XmlElement node in xmlDoc.GetElementsByTagName("text"))
            {
                Copy[node.GetAttribute("key")] = node.InnerText;
            }

            foreach (XmlElement node in xmlDoc.GetElementsByTagName("spell"))
            {
                int id;
                if (int.TryParse(node.GetAttribute("id"), out id))
                {
                    SpellCopy[id] = node.InnerText;
                }
            }
        }
    }
}
