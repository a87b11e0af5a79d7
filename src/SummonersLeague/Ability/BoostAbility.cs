/*
 * Stacks stat boosts on a spell. Each DoAbility plays an upgrade effect and a scale pulse, then
 * adds a stat modifier built once from the Information parameters and pushes the remover that
 * AddModifier returns. UndoAbility pops and calls the newest remover, so boosts are undone in
 * reverse order, one per call. The pulse grows with each boost until it reaches a cap.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SummonersLeague.Ability
{
    public class BoostAbility : AbilityBase
    {
        protected const float maxScale = 0.5f;

        protected float oldScale = 1f;
        protected float scale = 0.15f;

        protected Stack<SpellDataHandler.RemoveModifier> removeModifierStack = new Stack<SpellDataHandler.RemoveModifier>();
        protected SpellData spellData = new SpellData();

        public BoostAbility(Information information) : base(information) {
            GenerateSpellData(information);
        }

        public override void DoAbility(Spell spell) {
            ProfileManager.Instance.playerNet.effectFactory.CmdSpawnEffect(Effects.Type.UpgradeEffect, spell.gameObject);

            spell.Effect.MushroomScale(1f, 1f + scale, 0.25f, 3);

            oldScale = 1 + scale;

            // Growth is scale plus its square: 0.15, 0.1725, 0.2023, 0.2432, 0.3023, 0.3937,
            // 0.5487. The check runs before growing, so 0.5487 is used for one pulse before the
            // next boost clamps it to 0.5.
            if (scale < maxScale) {
                scale += scale * scale;
            } else {
                scale = maxScale;
            }

            // Exactly one remover is pushed per boost, which keeps pushes and pops in step.
            removeModifierStack.Push(spell.sdHandler.AddModifier(spellData));
        }

        /// <summary>
        /// Nothing happens on an empty stack, and a null remover is popped without being called.
        /// </summary>
        public override void UndoAbility(Spell spell) {
            if (removeModifierStack.Count > 0) {
                var removeModifier = removeModifierStack.Pop();

                if (removeModifier != null) {
                    removeModifier(null);
                }
            }
        }

        /// <summary>
        /// Any other unit spawning boosts this spell; the new unit itself is not used.
        /// </summary>
        public override void OnNewUnitSpawned(Spell unit, Spell spell) {
            DoAbility(spell);
        }


        /// <summary>
        /// Keys match case-insensitively. Values are rounded with Mathf.RoundToInt, so Damage 2.6
        /// adds 3. Keys differing only in case both add, and unknown keys are ignored.
        /// </summary>
        protected void GenerateSpellData(Information information) {
            foreach (var param in information.parameters) {
                switch (param.Key.ToLower()) {
                    case "damage":
                        spellData.dmg += Mathf.RoundToInt(param.Value);
                        break;
                    case "health":
                        spellData.hp += Mathf.RoundToInt(param.Value);
                        break;
                    case "defence":
                        spellData.def += Mathf.RoundToInt(param.Value);
                        break;
                    case "movespeed":
                        spellData.movespd += Mathf.RoundToInt(param.Value);
                        break;
                    case "attackspeed":
                        spellData.atkspd += Mathf.RoundToInt(param.Value);
                        break;
                    case "evasion":
                        spellData.evasion += Mathf.RoundToInt(param.Value);
                        break;
                    default:
                        break;
                }
            }
        }
    }
}
