using System.Collections.Generic;
using UnityEngine;

namespace SummonersLeague
{
    /// <summary>
    /// Shows one card per entry of the local player's hand, kept in step with the hand as cards are
    /// drawn, and casts a card dropped on the field.
    /// </summary>
    public class HandManager : MonoBehaviour
    {
        [SerializeField]
        private HandCard cardPrefab;
        [SerializeField]
        private float cardSpacing;
        [SerializeField]
        private ZoneManager zoneManager;

        private List<HandCard> cards = new List<HandCard>();

        private void Update()
        {
            PlayerNetwork player = ProfileManager.Instance.playerNet;
            if (player == null || player.deck == null)
                return;

            List<int> hand = player.deck.Hand;
            for (int i = 0; i < hand.Count; i++)
            {
                if (i == cards.Count)
                {
                    HandCard card = Instantiate(cardPrefab, transform);
                    card.name = cardPrefab.name + i;
                    card.transform.localPosition += Vector3.right * cardSpacing * i;
                    card.Init(this, i);
                    cards.Add(card);
                }
                if (cards[i].SpellID != hand[i])
                    cards[i].SetSpell(player.deck.GetCardSpell(i));
            }
        }

        public void ShowCastZones(int handIndex)
        {
            PlayerNetwork player = ProfileManager.Instance.playerNet;
            // The client's view is turned around, so its zones are mirrored.
            zoneManager.ShowZones(player.deck.GetCardSpell(handIndex).CastZones, !player.isServer);
            zoneManager.ShowCastIndicator();
        }

        /// <summary>
        /// A minion is cast on the ground under the drop, moved within its zones as the cast
        /// indicator is; a support aims at the unit or ground under the drop. Over the UI nothing is
        /// cast, and a failed cast leaves the card in the hand.
        /// </summary>
        public void CastCard(int handIndex, Vector2 screenPoint)
        {
            PlayerNetwork player = ProfileManager.Instance.playerNet;
            int layerMask = player.deck.GetCardSpell(handIndex).isMinion ? LayerMask.GetMask("Ground") : Physics.DefaultRaycastLayers;
            RaycastHit hit;
            if (!PointerAboveChecker.PointerAbove && Physics.Raycast(Camera.main.ScreenPointToRay(screenPoint), out hit, Mathf.Infinity, layerMask))
            {
                if (hit.collider.CompareTag("Ground"))
                    hit.point = zoneManager.SnapToWithinColliders(hit.point);
                player.CastDeckSpell(handIndex, hit);
            }
            zoneManager.HideCastIndicator();
            zoneManager.HideZones();
        }

        /// <summary>
        /// Sets every card, or with a spellID only the cards of that spell while the rest take the
        /// opposite.
        /// </summary>
        public void SetSpellCardsActive(bool active, int spellID = -1)
        {
            foreach (HandCard card in cards)
            {
                card.active = (spellID < 0 || card.SpellID == spellID) ? active : !active;
            }
        }

        public Transform GetSpellCardTransform(int spellID)
        {
            HandCard card = cards.Find(handCard => handCard.SpellID == spellID);
            return card != null ? card.transform : null;
        }
    }
}
