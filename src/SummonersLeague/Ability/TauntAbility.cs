/*
 * Forces enemy units near the owner to attack it. DoAbility taunts every living unit in range
 * whose clientID differs from the owner's, and OnNewUnitSpawned runs the same test on one newly
 * spawned unit. Taunted units are remembered so that Exit can clear their Taunted flag.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SummonersLeague.Ability
{
    public class TauntAbility : AbilityBase
    {
        const string RangeString = "Range";

        /// <summary>
        /// Stays 0 when Range is absent.
        /// </summary>
        float range = 0;
        List<Spell> tauntedSpells = new List<Spell>();

        public TauntAbility(Information information) : base(information) {
            if (information.parameters.ContainsKey(RangeString)) {
                range = information.parameters[RangeString];
            }
        }

        public override void DoAbility(Spell spell) {
            var units = UnitManager.GetAllInRange(spell.transform.position, range);

            for (int i = 0; i < units.Count; i++) {
                var unit = units[i];

                if (unit.clientID != spell.clientID && !unit.Health.IsDead()) {
                    TauntUnit(unit, spell);
                }
            }
        }

        public override void OnNewUnitSpawned(Spell unit, Spell spell) {
            Vector3 result = spell.transform.position - unit.transform.position;

            // A strict comparison: at distance 3 with range 3 the unit is not taunted.
            if (result.magnitude < range && unit.clientID != spell.clientID && !unit.Health.IsDead()) {
                TauntUnit(unit, spell);
            }
        }

        protected void TauntUnit(Spell unit, Spell spell) {
            unit.TargettingSystem.SetTarget(spell, new FlagEnumContainer<ValidTarget>(
                new ValidTarget[] { ValidTarget.Hostile, ValidTarget.Minion }));
            unit.Target = spell;
            unit.effects.SetFlag(Spell.Effects.Taunted);

            // The list is not deduplicated, so a unit taunted twice appears twice.
            tauntedSpells.Add(unit);
            ProfileManager.Instance.playerNet.effectFactory.CmdSpawnEffect(Effects.Type.TauntEffect, spell.gameObject);
            ProfileManager.Instance.playerNet.effectFactory.CmdSpawnEffect(Effects.Type.TauntedEffect, unit.gameObject);
        }

        public override void Exit() {
            for (int i = 0; i < tauntedSpells.Count; i++) {
                // Unity's null check skips units destroyed since they were taunted.
                if (tauntedSpells[i] != null) {
                    tauntedSpells[i].effects.UnsetFlag(Spell.Effects.Taunted);
                }
            }
        }
    }
}
