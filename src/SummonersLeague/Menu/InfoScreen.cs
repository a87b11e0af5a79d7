/*
 * Shows a message on a screen object over the menu: ShowInformation sets the text and turns the
 * screen on, and Hide turns it off again. The last instance to awake is the one reached through
 * Instance.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SummonersLeague.Menu
{
    /// <summary>
    /// A message screen over the menu, closed by its button.
    /// </summary>
    public class InfoScreen : MonoBehaviour
    {
        [SerializeField]
        private GameObject screen = null;
        [SerializeField]
        private Text informationText = null;

        public static InfoScreen Instance { get; protected set; }

        private void Awake()
        {
            Instance = this;
        }

        public void ShowInformation(string information)
        {
            informationText.text = information;
            screen.SetActive(true);
        }

        public void Hide()
        {
            screen.SetActive(false);
        }
    }
}
