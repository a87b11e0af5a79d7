using System.Collections;
using UnityEngine;

namespace SummonersLeague.Onboarding.Tutorial
{
    /// <summary>
    /// Runs the in-match tutorial through the TutorialPanel in a match against the tutorial bot,
    /// and keeps the player's tutorial level in PlayerPrefs.
    /// </summary>
    public partial class TutorialManager : MonoBehaviour
    {
        [SerializeField] private TutorialPanel tutorialPanel;

        private const string TUTORIAL_LEVEL = "TUTORIAL_LEVEL";

        /// <summary>
        /// A new save starts at the in-match drag tutorial.
        /// </summary>
        public static TutorialLevel Level
        {
            get { return (TutorialLevel)PlayerPrefs.GetInt(TUTORIAL_LEVEL, (int)TutorialLevel.DRAG_TUTORIAL); }
            set
            {
                PlayerPrefs.SetInt(TUTORIAL_LEVEL, (int)value);
                PlayerPrefs.Save();
            }
        }

        private void Start()
        {
            if (MatchSetup.Instance == null || MatchSetup.Instance.BotOpponentSettings == null ||
                MatchSetup.Instance.BotOpponentSettings.Value.botType != Bot.Type.Tutorial)
                return;

            // The tutorial point's bot only starts playing through the tutorial's scripts, so the
            // tutorial runs in every match against it.
            tutorialPanel.OnTutorialSectionOver += OnTutorialSectionOver;
            GameManager.SafeGetGameManager(gm =>
            {
                if (gm.matchStarted)
                    ShowTutorial();
                else
                    gm.MatchStartCallback += ShowTutorial;
            });
        }

        private void ShowTutorial()
        {
            GameManager.Instance.MatchStartCallback -= ShowTutorial;
            StartCoroutine(ShowAfterMatchStart());
        }

        /// <summary>
        /// A frame later, so the tutorial's freeze comes after every player has handled the match
        /// start (which turns their mana on). The hand's cards stay off until a cast step or the end.
        /// </summary>
        private IEnumerator ShowAfterMatchStart()
        {
            yield return null;
            GameManager.Instance.HandManager.SetSpellCardsActive(false);
            tutorialPanel.Show(TutorialLevel.DRAG_TUTORIAL);
        }

        /// <summary>
        /// The tutorial's scripts leave the hand's cards off; once it is over the player casts freely.
        /// </summary>
        private void OnTutorialSectionOver()
        {
            tutorialPanel.OnTutorialSectionOver -= OnTutorialSectionOver;
            Level = TutorialLevel.DONE;
            tutorialPanel.Hide();
            GameManager.Instance.HandManager.SetSpellCardsActive(true);
        }
    }
}
