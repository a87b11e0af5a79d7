/*
 * Base for abilities that act on units once they come within Range of the owner. DoAbility and
 * OnNewUnitSpawned track units that pass IsSuitableTarget, hooking each one's death (or destroy,
 * when it has no Health) to StopTracking. They also start one coroutine on the owner. Every
 * updateTime seconds that coroutine applies the ability to each tracked unit in range and then
 * untracks it, so a unit is affected once per tracking. The coroutine is stopped when the owner
 * dies.
 */
using System.Collections;
using System.Collections.Generic;
using SummonersLeague.Utils;
using UnityEngine;

namespace SummonersLeague.Ability
{
    public abstract class RangedAbility : AbilityBase
    {
        protected const float defaultRange = 1.0f;
        protected float updateTime = 2f;

        /// <summary>
        /// The Contains checks before every Add keep each unit in the list at most once.
        /// </summary>
        List<Spell> trackedGameObjects = new List<Spell>();
        private Coroutine checkIfInRangeRoutine;

        /// <summary>
        /// Range comes from the Range parameter, or 1 when it is absent.
        /// </summary>
        public RangedAbility(Information information) : base(information) {
            if (information.parameters.ContainsKey("Range")) {
                Range = information.parameters["Range"];
            } else {
                Range = defaultRange;
            }
        }

        public float Range { get; protected set; }

        protected abstract bool IsSuitableTarget(Spell target, Spell self);

        protected abstract void ApplyAbilityToTarget(Spell target, Spell self);

        #region Base functions

        public override void OnNewUnitSpawned(Spell unit, Spell spell) {
            if (IsSuitableTarget(unit, spell) && !trackedGameObjects.Contains(unit)) {
                trackedGameObjects.Add(unit);

                if (unit.Health != null) {
                    unit.Health.DeathCallback += StopTracking;
                } else {
                    unit.destroyCallback += StopTracking;
                }

                StartCheckRangeRoutine(spell);
            }
        }

        /// <summary>
        /// Starts the range check only if at least one unit is tracked.
        /// </summary>
        public override void DoAbility(Spell spell) {
            FillTrackedList(spell);

            if (trackedGameObjects.Count > 0) {
                StartCheckRangeRoutine(spell);
            }
        }
        #endregion

        protected virtual void FillTrackedList(Spell self) {
            List<Spell> allSpells = UnitManager.GetAllUnits();

            foreach (var spell in allSpells) {
                if (IsSuitableTarget(spell, self) && !trackedGameObjects.Contains(spell)) {
                    trackedGameObjects.Add(spell);

                    if (spell.Health != null) {
                        spell.Health.DeathCallback += StopTracking;
                    } else {
                        spell.destroyCallback += StopTracking;
                    }
                }
            }
        }

        /// <summary>
        /// The null check keeps a single coroutine and a single death hook. Because death resets
        /// the field to null, a later call can start both again. self.Health must not be null.
        /// </summary>
        protected void StartCheckRangeRoutine(Spell self) {
            if (checkIfInRangeRoutine == null) {
                checkIfInRangeRoutine = self.StartCoroutine(CheckIfInRangeRoutine(self));
                self.Health.DeathCallback += (go) => {
                    if (checkIfInRangeRoutine != null) {
                        Spell spell = go.GetComponent<Spell>();
                        spell.StopCoroutine(checkIfInRangeRoutine);
                        checkIfInRangeRoutine = null;
                    }
                };
            }
        }

        private IEnumerator CheckIfInRangeRoutine(Spell self) {
            List<Spell> objectsToBeUntracked = new List<Spell>();

            while (true) {
                // Unity's destroyed-object equality ends the loop once the owner is destroyed.
                if (self == null) {
                    break;
                }

                foreach (var target in trackedGameObjects) {
                    if (IsInRange(target.gameObject, self.gameObject)) {
                        ApplyAbilityToTarget(target, self);
                        // Collected here and removed after the loop, because StopTracking changes
                        // the list and changing it inside the foreach would throw.
                        objectsToBeUntracked.Add(target);
                    }
                }

                foreach (var target in objectsToBeUntracked) {
                    StopTracking(target.gameObject);
                }

                objectsToBeUntracked.Clear();
                yield return Yielder.WaitForSeconds(updateTime);
            }
        }

        protected bool IsInRange(GameObject go, GameObject self) {
            // Centre-to-centre distance with an inclusive bound: at Range 1, a distance of exactly
            // 1.0 counts. Collider radius is not considered.
            return (go.transform.position - self.transform.position).magnitude <= Range;
        }

        /// <summary>
        /// Takes a GameObject to match the death and destroy callback signatures. Which callback is
        /// unhooked depends on whether Health is null now, mirroring how it was hooked.
        /// </summary>
        protected void StopTracking(GameObject target) {
            Spell spell = null;
            General.GetComponent<Spell>(ref spell, target);
            trackedGameObjects.Remove(spell);

            if (spell.Health != null) {
                spell.Health.DeathCallback -= StopTracking;
            } else {
                spell.destroyCallback -= StopTracking;
            }
        }
    }
}
