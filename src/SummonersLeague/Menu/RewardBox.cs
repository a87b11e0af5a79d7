/*
 * Shows reward cards one at a time in a box beside the opponent's picture. SetRewards keeps the
 * list and a copy of it, then ShowNextReward pops cards from the end, skipping any that are
 * invalid or have no sprite. Once the list runs out, Close hands the full copy to AnimationLayer
 * and closes the overlay. ShowInfo opens a spell info panel for the card currently on view.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SummonersLeague.Utils;

namespace SummonersLeague.Menu
{
    public class RewardBox : MonoBehaviour
    {
        List<int> rewards;
        List<int> allRewards;

        int currentCard;

        [SerializeField]
        Image opponentImage;
        [SerializeField]
        Image rewardImage;
        [SerializeField]
        SpellCardInfoPanel infoPanelPrefab;


        [SerializeField]
        Animator cardAnimator;

        private void OnEnable()
        {
            cardAnimator.SetTrigger(Hashes.GrowCard);
        }


        public void SetOpponent(int opponentID)
        {
            if (Map.opponents.Count > opponentID)
            {
                if (ResourceManager.Instance.OpponentSprites.ContainsKey(Map.opponents[opponentID].picture_id))
                {
                    opponentImage.sprite = ResourceManager.Instance.OpponentSprites[Map.opponents[opponentID].picture_id];
                }
            }
        }

        public void SetRewards(List<int> rewards)
        {
            // Stored by reference, so ShowNextReward empties the caller's list as it goes.
            this.rewards = rewards;
            this.allRewards = new List<int>(rewards);

            ShowNextReward();
        }

        public void ShowNextReward()
        {
            if (rewards != null && rewards.Count > 0)
            {
                int card = rewards[rewards.Count - 1];
                rewards.RemoveAt(rewards.Count - 1);

                // A card that cannot be shown is skipped by immediately trying the next one.
                if (!ShowCard(card))
                {
                    ShowNextReward();
                }
            }
            else
            {
                Close();
            }
        }

        private bool ShowCard(int card)
        {
            if (Deck.IsValidCard(card))
            {
                if (ResourceManager.Instance.SquareSpellSprites.ContainsKey(card))
                {
                    currentCard = card;
                    rewardImage.sprite = ResourceManager.Instance.SquareSpellSprites[card];
                    cardAnimator.SetTrigger(Hashes.GrowCard);
                    return true;
                }
            }
            return false;
        }

        public void Close()
        {
            // Cards are shown from the end, so reversing the copy matches the order the player
            // saw: rewards 4, 7, 9 appear as 9, 7, 4 and are passed on as 9, 7, 4. Skipped cards
            // stay in the copy.
            allRewards.Reverse();
            AnimationLayer.Instance.ShowRewards(allRewards, null);

            MainMenuManager.Instance.CloseOverlay();
        }

        public void ShowInfo()
        {
            if (!ProfileManager.Instance.xmlParser.Spells.ContainsKey(currentCard))
            {
                return;
            }
            SpellCardInfoPanel newPanel = null;
            // Reached only for known spells; the panel is created through the menu overlay and
            // filled only if one comes back.
            MainMenuManager.Instance.OpenOverlay(infoPanelPrefab.GetComponent<RectTransform>(), out newPanel);
            if (newPanel != null)
            {
                newPanel.Show(ProfileManager.Instance.xmlParser.Spells[currentCard]);
            }
        }
    }
}
