using UnityEngine;
using UnityEngine.UI;

namespace SummonersLeague
{
    /// <summary>
    /// The match canvas: the ready button, the opponent preview, the local player's mana and the
    /// result when the match ends, whose continue button goes back to the menu.
    /// </summary>
    public class MatchUIManager : MonoBehaviour
    {
        public Button matchReadyButton;
        [SerializeField]
        private OpponentPreview opponentPreview;
        [SerializeField]
        private Text manaText;
        [SerializeField]
        private Image manaFill;
        [SerializeField]
        private RectTransform resultPanel;
        [SerializeField]
        private Text resultText;
        [SerializeField]
        private Button continueButton;

        private const string WON = "Victory";
        private const string LOST = "Defeat";
        private const string DRAW = "Draw";

        private static MatchUIManager instance;
        private static System.Action<MatchUIManager> awakeCallback;
        private bool draw;

        public OpponentPreview OpponentPreview { get { return opponentPreview; } }

        /// <summary>
        /// Calls back now if the canvas exists, otherwise when it awakes.
        /// </summary>
        public static void SafeGetInstance(System.Action<MatchUIManager> callback)
        {
            if (instance != null)
                callback(instance);
            else
                awakeCallback += callback;
        }

        private void Awake()
        {
            instance = this;
            continueButton.onClick.AddListener(() => NetworkHUD.Instance.DisconnectFromServer());
            // Subscribed before the players do in their Start, so a draw is known when the result
            // comes: the clock running out ends the match with no loser, uint.MaxValue.
            GameManager.SafeGetGameManager(gm =>
            {
                gm.SummonerDeadCallback += loserId => draw = loserId == uint.MaxValue;
                gm.MatchResultCallback += ShowResult;
            });

            System.Action<MatchUIManager> callback = awakeCallback;
            awakeCallback = null;
            if (callback != null)
                callback(this);
        }

        private void Update()
        {
            PlayerNetwork player = ProfileManager.Instance.playerNet;
            if (player != null && player.manabar != null)
            {
                manaFill.fillAmount = player.manabar.CurMana / Mana.Max;
                manaText.text = Mathf.FloorToInt(player.manabar.CurMana).ToString();
            }
        }

        private void ShowResult(bool won)
        {
            resultText.text = draw ? DRAW : (won ? WON : LOST);
            resultPanel.gameObject.SetActive(true);
        }
    }
}
