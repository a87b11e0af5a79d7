/*
 * Baseline bot that casts a random card from its hand on every check if the spell table knows its
 * ID. It ignores abilities and cast callbacks.
 */
using UnityEngine;

namespace SummonersLeague.Bot
{
    public class RandomBot : BaseBot
    {

        public RandomBot(Opponent opponent) : base(opponent)
        {
        }

        public override void CastSpellCheck()
        {
            // Picks uniformly among hand positions, since the upper bound of the integer
            // Random.Range is exclusive.
            int spellID = opponent.PlayerNetwork.deck.Hand[Random.Range(0, opponent.PlayerNetwork.deck.Hand.Count)];
            if (ProfileManager.Instance.xmlParser.Spells.ContainsKey(spellID))
                CastSpell(ProfileManager.Instance.xmlParser.Spells[spellID]);

        }

        public override void TriggerAbilitiesCheck()
        {

        }

        protected override void MinionSpawned(SpellData spellData)
        {

        }

        protected override void SupportCasted(SpellData spellData)
        {

        }

        protected override void SupportFailed(SpellData spellData)
        {

        }

    }

}
