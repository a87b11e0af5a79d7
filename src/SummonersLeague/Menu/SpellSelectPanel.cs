/*
 * Each time the panel is enabled, it reloads the deck and rebuilds one card per unlocked spell.
 * Cards whose spell is in the deck are lit, and the deck is drawn as hexes. Switching a card on or
 * off adds or removes its spell, saves the deck and redraws the hexes. Tapping a hex goes through
 * its card when one exists. Only one card stays pressed, and a card's info button opens an overlay
 * with that spell's data.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SummonersLeague.Menu
{
    /// <summary>
    /// The deck choice: one card per unlocked spell, lit when the spell is in the player's deck,
    /// and the deck itself as hexes. Every change is saved at once.
    /// </summary>
    public class SpellSelectPanel : MonoBehaviour
    {
#region Connections
        [SerializeField]
        private Grid spellCardGrid = null;
        [SerializeField]
        private MenuSpellCard spellCardPrefab = null;
        [SerializeField]
        private Grid deckGrid = null;
        [SerializeField]
        private SpellHex spellHexPrefab = null;
        [SerializeField]
        private SpellCardInfoPanel infoPanelPrefab = null;
#endregion

        /// <summary>
        /// Cards keyed by spell id, rebuilt on each enable; a tapped hex looks up its card here.
        /// </summary>
        private Dictionary<int, MenuSpellCard> spellCards = new Dictionary<int, MenuSpellCard>();
        private MenuSpellCard pressedCard;

        private List<int> PlayerDeck { get { return ProfileManager.Instance.player.deck; } }

        private void OnEnable()
        {
            // Loaded first, so the cards below are lit from the saved deck.
            ProfileManager.Instance.GetDeck();

            pressedCard = null;
            spellCards.Clear();
            spellCardGrid.Clear();
            spellCardGrid.CreateChildren<MenuSpellCard, int>(spellCardPrefab.GetComponent<RectTransform>(), Deck.GetUnlockedSpells(),
                (MenuSpellCard card, int id) =>
                {
                    card.ID = id;
                    // Set before subscribing, so showing the deck does not change it.
                    card.SetActive(PlayerDeck.Contains(id));
                    card.OnSpellActivatedCallback += AddToDeck;
                    card.OnSpellDeactivatedCallback += RemoveFromDeck;
                    card.OnSpellSelectedCallback += OnSpellCardSelected;
                    card.OnInfoButtonPressedCallback += ShowSpellInfo;
                    spellCards[id] = card;
                });
            spellCardGrid.UpdateGrid();

            UpdateDeck();
        }

        private void UpdateDeck()
        {
            deckGrid.Clear();
            deckGrid.CreateChildren<SpellHex, int>(spellHexPrefab.GetComponent<RectTransform>(), PlayerDeck,
                (SpellHex hex, int id) =>
                {
                    hex.ID = id;
                    hex.onClicked = OnSpellHexClicked;
                });
            deckGrid.UpdateGrid();
        }

        private void AddToDeck(int id)
        {
            if (PlayerDeck.Count >= ProfileManager.MAX_CARDS_IN_DECK)
            {
                // A full deck takes no more spells, so the card turns off again.
                spellCards[id].SetActive(false);
                return;
            }

            // A duplicate id is not added again, but the deck is still saved and redrawn.
            if (!PlayerDeck.Contains(id))
                PlayerDeck.Add(id);
            ProfileManager.Instance.SaveDeck();
            UpdateDeck();
        }

        private void RemoveFromDeck(int id)
        {
            // Removes every copy of the id, so a duplicated entry leaves no hex behind.
            PlayerDeck.RemoveAll(deckID => deckID == id);
            ProfileManager.Instance.SaveDeck();
            UpdateDeck();
        }

        private void OnSpellHexClicked(SpellHex hex)
        {
            MenuSpellCard card;
            // A deck id with no card among the unlocked spells cannot be switched off through a
            // card, so it is removed from the deck directly.
            if (spellCards.TryGetValue(hex.ID, out card))
                card.SetActive(false);
            else
                RemoveFromDeck(hex.ID);
        }

        /// <summary>
        /// Only the last pressed card shows its info button.
        /// </summary>
        private void OnSpellCardSelected(MenuSpellCard card)
        {
            // A new press releases the previously pressed card, while pressing the same card again
            // keeps it pressed.
            if (pressedCard != null && pressedCard != card)
                pressedCard.UnsetPressed();
            pressedCard = card;
        }

        private void ShowSpellInfo(int id)
        {
            // An id missing from the parsed spells opens no overlay.
            if (!ProfileManager.Instance.xmlParser.Spells.ContainsKey(id))
                return;

            SpellCardInfoPanel infoPanel = null;
            MainMenuManager.Instance.OpenOverlay(infoPanelPrefab.GetComponent<RectTransform>(), out infoPanel);
            infoPanel.Show(ProfileManager.Instance.xmlParser.Spells[id]);
        }
    }
}
