using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SummonersLeague.Utils;

namespace SummonersLeague
{
    /// <summary>
    /// A player's cards. The hand holds the first MAX_CARDS_IN_HAND cards of the deck, the rest
    /// wait in order; a played card goes under them and the first waiting card takes its place.
    /// </summary>
    public class Deck : MonoBehaviour
    {
        public List<int> Hand = new List<int>();
        private List<int> spellDeck = new List<int>();
        private Queue<int> drawPile = new Queue<int>();

        public List<int> SpellDeck
        {
            get { return spellDeck; }
            set
            {
                spellDeck = value ?? new List<int>();
                Hand.Clear();
                Hand.AddRange(spellDeck.Take(ProfileManager.MAX_CARDS_IN_HAND));
                drawPile = new Queue<int>(spellDeck.Skip(Hand.Count));
            }
        }

        public SpellData GetCardSpell(int handIndex)
        {
            return ProfileManager.Instance.xmlParser.Spells[Hand[handIndex]];
        }

        public void DrawNewCard(int handIndex)
        {
            drawPile.Enqueue(Hand[handIndex]);
            Hand[handIndex] = drawPile.Dequeue();
        }

        /// <summary>
        /// The cards won (PlayerPrefs "UnlockedSpells", as MatchSetup.SaveRewards writes it) and
        /// the valid cards that are no map point's reward, which a player has from the start.
        /// </summary>
        public static List<int> GetUnlockedSpells()
        {
            List<int> rewards = MatchSetup.GetAllRewards();
            List<int> spells = ProfileManager.Instance.xmlParser.Spells.Keys.Where(id => IsValidCard(id) && !rewards.Contains(id)).ToList();
            foreach (string text in PlayerPrefs.GetString("UnlockedSpells").Split(','))
            {
                int id;
                if (int.TryParse(text, out id) && !spells.Contains(id)) spells.Add(id);
            }
            return spells;
        }

        /// <summary>
        /// Keeps the deck's valid, unlocked cards once each and in order, at most
        /// MAX_CARDS_IN_DECK, filled up with the other unlocked cards by id.
        /// </summary>
        public static void MakeDeckWellFormed(ref List<int> deck)
        {
            List<int> unlocked = GetUnlockedSpells().Where(IsValidCard).OrderBy(id => id).ToList();
            deck = deck.Where(unlocked.Contains).Concat(unlocked).Distinct().Take(ProfileManager.MAX_CARDS_IN_DECK).ToList();
        }

        /// <summary>
        /// A castable spell of the data, the summoner excepted.
        /// </summary>
        public static bool IsValidCard(int id)
        {
            SpellData data;
            return id != (int)SpellUtil.ID.Summoner && ProfileManager.Instance.xmlParser.Spells.TryGetValue(id, out data) && data.isCastable;
        }
    }
}
