/*
 * Drives summoner creation during onboarding and stores each choice in PlayerPrefs. On Start it
 * restores any saved design, color, equipment and name, opens the selection screen and hands it
 * the configured step list. If a finished flag is already saved, it finalizes straight away, so
 * the menu appears instead. Step panels call the SetWizard methods through the static Instance.
 * After the last step, the selection screen calls FinalizeOnboarding(true), which saves the flag,
 * logs the choices to analytics as readable labels and swaps this object for the menu.
 */
using Firebase.Analytics;
using System.Collections.Generic;
using UnityEngine;

namespace SummonersLeague.Menu.Onboarding
{
    public class OnboardingManager : MonoBehaviour
    {
        [SerializeField] private SelectionScreen selectionScreen;
        [SerializeField] private SummonerDesigner summonerDesigner;
        [SerializeField] private GameObject menu;
        [SerializeField] private bool SkipOnboarding = false;

        /// <summary>
        /// Each entry becomes one step panel in this order; the selection screen builds no panel
        /// for None, so entries are expected to be the other four types.
        /// </summary>
        [SerializeField] private List<ComponentPanel.Type> onboardingSteps = new List<ComponentPanel.Type>();

        /// <summary>
        /// Set in Awake so that step panels can reach this manager from their button handlers
        /// without holding a reference.
        /// </summary>
        public static OnboardingManager Instance = null;

        public enum Equipment
        {
            None, 
            Ring, 
            Staff, 
            Sword,
        }

        private void Awake()
        {
            Instance = this;
        }

        // Use this for initialization
        void Start()
        {
			AudioController.PlayMusicPlaylist("MenuMusic");
			menu.SetActive(false);
            // A saved flag means onboarding already finished in an earlier session.
            if(PlayerPrefs.HasKey("SUMMONER_FINISHED"))
            {
                SkipOnboarding = true;
            }
            LoadOnboardingVariables();
            StartOnboarding();
            // This still runs when skipping, so the panels are built and step 0 is shown before
            // FinalizeOnboarding hides this object.
            selectionScreen.SetupOnboarding(onboardingSteps);
            if (SkipOnboarding)
            {
                FinalizeOnboarding();
            }
        }

        /// <summary>
        /// Each stored value goes back through its setter, which reapplies it to the summoner
        /// designer and writes the same value to PlayerPrefs again; keys that were never saved are
        /// left alone.
        /// </summary>
        private void LoadOnboardingVariables()
        {
            if (PlayerPrefs.HasKey("SUMMONER_DESIGN"))
            {
                SetWizardDesign(PlayerPrefs.GetInt("SUMMONER_DESIGN"));
            }
            if (PlayerPrefs.HasKey("SUMMONER_COLOR"))
            {
                SetWizardColor(PlayerPrefs.GetInt("SUMMONER_COLOR"));
            }
            if (PlayerPrefs.HasKey("SUMMONER_EQUIPMENT"))
            {
                SetWizardEquipment((Equipment)PlayerPrefs.GetInt("SUMMONER_EQUIPMENT"));
            }
            if (PlayerPrefs.HasKey("SUMMONER_NAME"))
            {
                SetWizardName(PlayerPrefs.GetString("SUMMONER_NAME"));
            }
        }

        public void StartOnboarding()
        {
            selectionScreen.gameObject.SetActive(true);
        }

        public void StopOnboaring()
        {
            selectionScreen.gameObject.SetActive(false);
        }

        public void FinalizeOnboarding(bool logEvent = false)
        {
            // Save writes the flag to disk at once, and the setters' pending PlayerPrefs writes go
            // out with it.
            PlayerPrefs.SetInt("SUMMONER_FINISHED", 1);
            PlayerPrefs.Save();
            // In the shown code only the selection screen's call after the last step passes true;
            // the skip path in Start logs nothing.
            if (logEvent)
            {
                AnalyticsManager.Instance.LogEvent("SUMMONER_FINISHED", 
                    new Parameter("SUMMONER_DESIGN", GetStringFromPlayerPrefs("SUMMONER_DESIGN")),
                    new Parameter("SUMMONER_COLOR", GetStringFromPlayerPrefs("SUMMONER_COLOR")),
                    new Parameter("SUMMONER_EQUIPMENT", GetStringFromPlayerPrefs("SUMMONER_EQUIPMENT")),
                    new Parameter("SUMMONER_NAME", GetStringFromPlayerPrefs("SUMMONER_NAME")));
            }
            menu.SetActive(true);
            this.gameObject.SetActive(false);
        }

        public void SetWizardDesign(int design)
        {
            summonerDesigner.SetDesign(design);
            PlayerPrefs.SetInt("SUMMONER_DESIGN", design);
        }

        public void SetWizardColor(int textureID)
        {
            summonerDesigner.SetTexture(textureID);
            PlayerPrefs.SetInt("SUMMONER_COLOR", textureID);
        }

        /// <summary>
        /// Equipment is only stored; unlike design and color, it is not passed to the summoner
        /// designer.
        /// </summary>
        public void SetWizardEquipment(Equipment equipment)
        {
            PlayerPrefs.SetInt("SUMMONER_EQUIPMENT", (int)equipment);
        }

        public void SetWizardName(string name)
        {
            PlayerPrefs.SetString("SUMMONER_NAME", name);
        }

        /// <summary>
        /// Turns a stored key into an analytics label and gives a fallback text for keys that were
        /// never set; a key not listed here returns UNHANDLED_PLAYERPREF.
        /// </summary>
        private string GetStringFromPlayerPrefs(string key)
        {
            string returnValue = "UNHANDLED_PLAYERPREF";
            switch (key)
            {
                case "SUMMONER_DESIGN":
                    int designValue = PlayerPrefs.HasKey("SUMMONER_DESIGN") ? PlayerPrefs.GetInt("SUMMONER_DESIGN") : 0;
                    // The value's sign picks the label: for example, 3 gives "Fat", -1 gives
                    // "Slim", 0 gives "Regular".
                    if(designValue > 0)
                    {
                        returnValue = "Fat";
                    }
                    else if(designValue < 0)
                    {
                        returnValue = "Slim";
                    }
                    else
                    {
                        returnValue = "Regular";
                    }
                    break;
                case "SUMMONER_COLOR":
                    returnValue = PlayerPrefs.HasKey("SUMMONER_COLOR") ? GetColorStringFromValue(PlayerPrefs.GetInt("SUMMONER_COLOR")) : "No color set";
                    break;
                case "SUMMONER_EQUIPMENT":
                    // The stored int is cast back to Equipment; a number outside the enum prints
                    // as its digits.
                    returnValue = PlayerPrefs.HasKey("SUMMONER_EQUIPMENT") ? ((Equipment)PlayerPrefs.GetInt("SUMMONER_EQUIPMENT")).ToString() : "No equipment set";
                    break;
                case "SUMMONER_NAME":
                    returnValue = PlayerPrefs.HasKey("SUMMONER_NAME") ? PlayerPrefs.GetString("SUMMONER_NAME") : "No name set";
                    break;
                case "SUMMONER_FINISHED":
                    returnValue = "SUMMONER_FINISHED";
                    break;
                default:
                    break;
            }

            return returnValue;
        }

        /// <summary>
        /// Only the Blue, Green and Red values of SummonerDesigner.Color get a name; any other
        /// stored number also reads No color set.
        /// </summary>
        private string GetColorStringFromValue(int colorValue)
        {
            string returnValue = "No color set";
            switch (colorValue)
            {
                case (int)SummonerDesigner.Color.Blue:
                    returnValue = "Blue";
                    break;
                case (int)SummonerDesigner.Color.Green:
                    returnValue = "Green";
                    break;
                case (int)SummonerDesigner.Color.Red:
                    returnValue = "Red";
                    break;
                default:
                    break;
            }
            return returnValue;
        }
    }
}
