using System.Linq;
using UnityEngine;

namespace SummonersLeague.Bot
{
    public enum Type
    {
        Tutorial,
        Classic,
        Random,
    }

    /// <summary>
    /// A bot's way of playing its Opponent's hand. CastSpell places the card: a minion on a
    /// random point of one of its cast zones, seen from the bot's side of the field; a support on
    /// the most costly unit it may target (on a ground support, that enemy's position). A cast
    /// minion is pending (IsCasting) until its unit registers; a cast card is replaced from the
    /// deck.
    /// </summary>
    public abstract class BaseBot
    {
        protected Opponent opponent;
        private SpellData pending;
        private bool casting;

        public BaseBot(Opponent opponent)
        {
            this.opponent = opponent;
        }

        public abstract void CastSpellCheck();
        public abstract void TriggerAbilitiesCheck();
        protected abstract void MinionSpawned(SpellData spellData);
        protected abstract void SupportCasted(SpellData spellData);
        protected abstract void SupportFailed(SpellData spellData);

        public bool IsCasting()
        {
            return casting;
        }

        protected virtual bool IsEnemyUnit(Spell target, int cost, uint team)
        {
            return UnitManager.IsEnemyUnitOrSummoner(target, team);
        }

        public void CastSpell(SpellData spellData)
        {
            PlayerNetwork playerNet = opponent.PlayerNetwork;
            uint team = playerNet.netId.Value;
            Spell target = null;
            if (!spellData.isMinion)
            {
                foreach (Spell unit in UnitManager.GetAllUnits())
                {
                    if (IsTarget(unit, spellData, team) && (target == null || unit.Data.cost > target.Data.cost)) target = unit;
                }
                if (target == null)
                {
                    SupportFailed(spellData);
                    return;
                }
            }

            bool casted = opponent.CastSpell(spellData.id, target == null ? GetCastPosition(spellData) : target.transform.position, target == null ? null : target.Unit);
            int handIndex = playerNet.deck.Hand.IndexOf(spellData.id);
            if (casted && handIndex >= 0) playerNet.deck.DrawNewCard(handIndex);

            if (!spellData.isMinion)
            {
                if (casted) SupportCasted(spellData);
                else SupportFailed(spellData);
            }
            else if (casted)
            {
                pending = spellData;
                casting = true;
                UnitManager.NewUnitCallback += OnNewUnit;
            }
        }

        private void OnNewUnit(Spell unit)
        {
            if (unit.clientID != opponent.PlayerNetwork.netId.Value || unit.Data.id != pending.id) return;
            UnitManager.NewUnitCallback -= OnNewUnit;
            casting = false;
            MinionSpawned(pending);
        }

        /// <summary>
        /// A ground support aims at an enemy; others at a unit of the kind (minion, summoner),
        /// side (friendly, hostile) and state (damaged) the spell names.
        /// </summary>
        private bool IsTarget(Spell unit, SpellData spellData, uint team)
        {
            if (spellData == ValidTarget.Ground) return IsEnemyUnit(unit, spellData.cost, team);
            return (UnitManager.IsSummoner(unit) ? spellData == ValidTarget.Summoner : spellData == ValidTarget.Minion)
                && (unit.clientID == team ? spellData == ValidTarget.Friendly : spellData == ValidTarget.Hostile && IsEnemyUnit(unit, spellData.cost, team))
                && (spellData != ValidTarget.Damaged || unit.Health.IsInjured());
        }

        /// <summary>
        /// Cast zones are named from the local player's side; the bot's are their mirror through
        /// the middle of the two players' spawns. With no zone to go by, the bot's spawn.
        /// </summary>
        protected Vector3 GetCastPosition(SpellData spellData)
        {
            Vector3 spawn = opponent.PlayerNetwork.GetSpawnPos();
            ZoneManager zoneManager = Object.FindObjectOfType<ZoneManager>();
            ZoneManager.Zone[] zones = spellData.CastZones.ToArray();
            if (zoneManager == null || zones.Length == 0) return spawn;

            Bounds bounds = zoneManager.GetBounds(new FlagEnumContainer<ZoneManager.Zone>(zones[Random.Range(0, zones.Length)]));
            Vector3 point = new Vector3(Random.Range(bounds.min.x, bounds.max.x), spawn.y, Random.Range(bounds.min.z, bounds.max.z));
            Vector3 middle = (spawn + ProfileManager.Instance.playerNet.GetSpawnPos()) / 2;
            return new Vector3(2 * middle.x - point.x, spawn.y, 2 * middle.z - point.z);
        }
    }
}
