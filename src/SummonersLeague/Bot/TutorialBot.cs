using UnityEngine;
using System.Collections.Generic;

namespace SummonersLeague.Bot
{
    /// <summary>
    /// Spawns a random card only when the bot has no minions on the field and enough time has
    /// passed since the last one died.
    /// </summary>
    public class TutorialBot : BaseBot
    {
        private const int SummonerSpellID = 0;

        /// <summary>
        /// Starts at float.MinValue so the first spawn is not delayed.
        /// </summary>
        private float lastTimeSpawned = float.MinValue;
        private float timeBetweenSpawns = 6;
        private bool minionSpawned;

        public TutorialBot(Opponent botOpponent) : base(botOpponent)
        {
        }

        /// <summary>
        /// Gets moves
        /// If there's no minions and: not spawned somenting on last loop or enough time between spawns
        /// Randomly choose one of the possible units to be spawned
        /// </summary>
        /// <returns></returns>
        public override void CastSpellCheck()
        {
            bool noAvailableUnits = true;
            List<Spell> myUnits = UnitManager.GetAllUnits<uint>(UnitManager.IsFriendlyUnit, opponent.PlayerNetwork.netId.Value);
            for (int i = 0; i < myUnits.Count; i++)
            {
                if (myUnits[i].Data.id != SummonerSpellID)
                {
                    noAvailableUnits = false;
                    break;
                }

            }

            //Checks if bot had spawned a minion (updates on next cast spell check - so that it doesn't start casting something when player doesn't have a chance to see it)
            if (noAvailableUnits && this.minionSpawned)
                lastTimeSpawned = Time.timeSinceLevelLoad;

            if (noAvailableUnits && (lastTimeSpawned + timeBetweenSpawns < Time.timeSinceLevelLoad) && opponent.PlayerNetwork.deck.Hand.Count > 0)
            {
                int spellID = opponent.PlayerNetwork.deck.Hand[Random.Range(0, opponent.PlayerNetwork.deck.Hand.Count)];
                if (ProfileManager.Instance.xmlParser.Spells.ContainsKey(spellID))
                {
                    SpellData spellData = ProfileManager.Instance.xmlParser.Spells[spellID];
                    CastSpell(spellData);
                }
            }

            // Records whether minions are present for the next check.
            this.minionSpawned = !noAvailableUnits;
        }

        public override void TriggerAbilitiesCheck()
        {

        }

        protected override void MinionSpawned(SpellData spellData)
        {
            this.minionSpawned = true;
        }

        protected override void SupportCasted(SpellData spellData)
        {

        }

        protected override void SupportFailed(SpellData spellData)
        {

        }

    }
}
