/*
 * Drives a bot player. On Start it fills an empty deck with random castable spells, uses a
 * ClassicBot unless SetBot already chose a bot, and starts two polling coroutines once the match
 * has started. One loop asks the bot to cast every 0.5 seconds and the other to trigger abilities
 * every 0.7 seconds. Each loop skips while the bot is casting and ends when matchStarted is false.
 * Disabling stops both loops, and re-enabling after Start restarts them.
 */
using UnityEngine;
using System.Collections;
using SummonersLeague.Utils;
using System.Collections.Generic;

namespace SummonersLeague.Bot
{
    /// <summary>
    /// For bots, this class triggers the spell casting/ability casting at a defined time
    /// </summary>
    [RequireComponent(typeof(PlayerNetwork))]
    public class Opponent : MonoBehaviour
    {
        private PlayerNetwork playerNet;
        private const int NumberOfCards = 5;
        CoroutineWrapper castSpellRoutine;
        CoroutineWrapper triggerAbilitiesRoutine;
        float castSpellTime = 0.5f;
        float triggerAbilitiesTime = 0.7f;
        /// <summary>
        /// Set in Start so that OnEnable, which runs before Start on first activation, does not
        /// start the coroutines early.
        /// </summary>
        bool initialized = false;
        BaseBot bot;

        public PlayerNetwork PlayerNetwork
        {
            get { return this.playerNet; }
        }

        private void Awake()
        {
            this.playerNet = GetComponent<PlayerNetwork>();

            this.castSpellRoutine = new CoroutineWrapper(this);
            this.triggerAbilitiesRoutine = new CoroutineWrapper(this);
        }

        private void Start()
        {
            if (playerNet.deck.SpellDeck == null || playerNet.deck.SpellDeck.Count == 0)
                playerNet.deck.SpellDeck = CreateDeck();

            initialized = true;

            // A bot chosen through SetBot before Start is kept; otherwise a ClassicBot with
            // weightsID 0 is used.
            if (bot == null)
                bot = new ClassicBot(this);

            if (!GameManager.Instance.matchStarted)
            {
                // StartCoroutines removes this subscription again, so it runs once. OnDestroy also
                // removes it in case the match never starts.
                GameManager.Instance.MatchStartCallback += StartCoroutines;
            }
            else
            {
                StartCoroutines();
            }
        }

        private void OnDestroy()
        {
            if (GameManager.Instance != null)
                GameManager.Instance.MatchStartCallback -= StartCoroutines;
        }

        /// <summary>
        /// If re-enabled before the match starts, both loops exit at once because matchStarted is
        /// false.
        /// </summary>
        private void OnEnable()
        {
            if (initialized)
                StartCoroutines();
        }

        private void OnDisable()
        {
            StopCoroutines();
        }

        private void StartCoroutines()
        {
            castSpellRoutine.Start(CastSpellRoutine(castSpellTime));
            triggerAbilitiesRoutine.Start(TriggerAbilitiesRoutine(triggerAbilitiesTime));

            GameManager.Instance.MatchStartCallback -= StartCoroutines;
        }

        private void StopCoroutines()
        {
            castSpellRoutine.Stop();
            triggerAbilitiesRoutine.Stop();
        }

        /// <summary>
        /// Unknown types fall back to ClassicBot, and weightsID matters only for ClassicBot.
        /// </summary>
        public void SetBot(Type botType, int weightsID = 0)
        {
            switch (botType)
            {
                case Type.Tutorial:
                    bot = new TutorialBot(this);
                    break;

                case Type.Random:
                    bot = new RandomBot(this);
                    break;
                case Type.Classic:
                    bot = new ClassicBot(this, weightsID);
                    break;
                default:
                    bot = new ClassicBot(this, weightsID);
                    break;

            }

        }

        /// <summary>
        /// Collects castable spells, excluding ground-targeted spells that are not minions, then
        /// draws without replacement until MAX_CARDS_IN_DECK is reached. The deck has no duplicates
        /// and is shorter than the maximum if the pool runs out.
        /// </summary>
        protected List<int> CreateDeck()
        {
            List<int> deck = new List<int>();
            Dictionary<int, SpellData> allSpells = ProfileManager.Instance.xmlParser.GetSpells();
            List<int> castableSpells = new List<int>();

            foreach (var spell in allSpells)
            {
                bool validForBot = true;

                //Ground targeted spells are not valid
                if (spell.Value == ValidTarget.Ground)
                {
                    if (!spell.Value.isMinion)
                        validForBot = false;
                }

                if (spell.Value.isCastable && validForBot)
                    castableSpells.Add(spell.Key);
            }


            while (deck.Count < ProfileManager.MAX_CARDS_IN_DECK)
            {
                if (castableSpells.Count == 0)
                    break;

                int spellID = castableSpells[Random.Range(0, castableSpells.Count)];

                if (!deck.Contains(spellID))
                {
                    deck.Add(spellID);
                }

                // Removing the drawn ID on each pass makes the loop end even when fewer spells
                // exist than the deck size.
                castableSpells.Remove(spellID);
            }

            return deck;
        }

        private IEnumerator CastSpellRoutine(float time)
        {

            while (GameManager.Instance.matchStarted)
            {
                if (bot != null && !bot.IsCasting())
                    bot.CastSpellCheck();

                yield return Yielder.WaitForSeconds(time);
            }
        }

        private IEnumerator TriggerAbilitiesRoutine(float time)
        {
            while (GameManager.Instance.matchStarted)
            {
                if (bot != null && !bot.IsCasting())
                    bot.TriggerAbilitiesCheck();

                yield return Yielder.WaitForSeconds(time);
            }
        }

        /// <summary>
        /// Cast a spell. Supports null for target for ground target casting
        /// </summary>
        /// <param name="spellID"></param>
        /// <param name="position"></param>
        /// <param name="target"></param>
        /// <returns></returns>
        public bool CastSpell(int spellID, Vector3 position, Unit target = null)
        {
            if (!ProfileManager.Instance.xmlParser.Spells.ContainsKey(spellID))
                return false;

            SpellData spellData = ProfileManager.Instance.xmlParser.Spells[spellID];
            bool casted = false;

            // Minions are cast at a position. Support spells whose first valid target is not
            // Ground go to target, which may be null, and ground spells use position.
            if (spellData.isMinion)
                casted = this.playerNet.CastMinion(spellID, position);
            else if (spellData.ValidTargets[0] != ValidTarget.Ground)
                casted = this.playerNet.CastSupport(spellID, target);
            else
                casted = this.playerNet.CastSupport(spellID, position);

            return casted;
        }
    }
}
