using System.Collections.Generic;
using UnityEngine;

namespace SummonersLeague.Ability
{
    /// <summary>
    /// Leads the friendly minions: each that comes within Range of the leader gets, once, the boost
    /// the parameters name (Damage, Health, Defence, MoveSpeed, AttackSpeed, Evasion, read as
    /// BoostAbility reads them). Undoing takes back every boost given.
    /// </summary>
    public class LeadershipAbility : RangedAbility
    {
        protected SpellData spellData = new SpellData();
        protected List<SpellDataHandler.RemoveModifier> removeModifiers = new List<SpellDataHandler.RemoveModifier>();

        public LeadershipAbility(Information information) : base(information) {
            foreach (var param in information.parameters) {
                int value = Mathf.RoundToInt(param.Value);
                switch (param.Key.ToLower()) {
                    case "damage": spellData.dmg += value; break;
                    case "health": spellData.hp += value; break;
                    case "defence": spellData.def += value; break;
                    case "movespeed": spellData.movespd += value; break;
                    case "attackspeed": spellData.atkspd += value; break;
                    case "evasion": spellData.evasion += value; break;
                }
            }
        }

        protected override bool IsSuitableTarget(Spell target, Spell self) {
            return target != self && UnitManager.IsFriendlyUnit(target, self.clientID) && !target.Health.IsDead();
        }

        protected override void ApplyAbilityToTarget(Spell target, Spell self) {
            removeModifiers.Add(target.sdHandler.AddModifier(spellData));
            ProfileManager.Instance.playerNet.effectFactory.CmdSpawnEffect(Effects.Type.UpgradeEffect, target.gameObject);
        }

        public override void UndoAbility(Spell spell) {
            foreach (var removeModifier in removeModifiers) {
                removeModifier(null);
            }
            removeModifiers.Clear();
        }
    }
}
