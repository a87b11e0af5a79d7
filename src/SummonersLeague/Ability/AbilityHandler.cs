/*
 * Connects a spell's abilities to game events. RegisterAbility uses each entry of an ability's
 * trigger map to subscribe DoAbility, UndoAbility or OnNewUnitSpawned to one of the private
 * events. Init stores the spell. On the server only, it then hooks death, damage and new-unit
 * notifications, fires onSpawn and calls Init on each ability, so abilities must be registered
 * before Init for their spawn triggers to fire. The remaining events are raised from outside
 * through NetTrigger, TargetKilled and OnHit. Every dispatch passes through SafeEventCall, which
 * drops the call while the spell is dead unless told not to.
 */
using System.Collections.Generic;

namespace SummonersLeague.Ability
{
    public class AbilityHandler
    {
        /// <summary>
        /// Delegate types for zero, one and two arguments, so that one SafeEventCall overload can
        /// serve each event shape.
        /// </summary>
        protected delegate void AbilityFunction();
        protected delegate void AbilityFunction<T>(T arg);
        protected delegate void AbilityFunction<T1, T2>(T1 arg1, T2 arg2);

        /// <summary>
        /// One-shot public event: NetTrigger invokes it and then clears every subscriber, so
        /// callers must subscribe again for each trigger.
        /// </summary>
        public event System.Action OnTrigger;

        protected event AbilityFunction<Spell, Spell> onNewUnit;
        protected event AbilityFunction<Spell> onSpawn;
        protected event AbilityFunction<Spell> onTrigger;
        protected event AbilityFunction<Spell> onDeath;
        protected event AbilityFunction<Spell> onDamage;
        protected event AbilityFunction<Spell> onKill;
        protected event AbilityFunction<Spell> onHit;

        protected Spell _spell;

        private List<IAbility> abilities = new List<IAbility>();

        public AbilityHandler() { }


        /// <summary>
        /// The bool stored for each trigger selects UndoAbility when true and DoAbility when false.
        /// Registering the same ability twice subscribes it twice, so its method then runs twice
        /// per event.
        /// </summary>
        public void RegisterAbility(IAbility ability, Information information) {
            abilities.Add(ability);

            foreach (var trigger in information.triggers) {
                HookupCallback(ref ability, trigger.Key, trigger.Value);
            }
        }

        /// <summary>
        /// Must receive the same trigger map that was used to register; each -= removes one
        /// matching subscription, and triggers missing from the map stay subscribed.
        /// </summary>
        public void UnregisterAbility(IAbility ability, Information information) {
            foreach(var trigger in information.triggers) {
                UnhookCallback(ref ability, trigger.Key, trigger.Value);
            }

            abilities.Remove(ability);
        }

        /// <summary>
        /// OnNewUnit subscribes OnNewUnitSpawned whatever the flag is. A TriggerType with no case
        /// here subscribes nothing.
        /// </summary>
        private void HookupCallback(ref IAbility ability, TriggerType trigger, bool undo) {
            switch (trigger) {
                case TriggerType.OnNewUnit: if (undo)
                        onNewUnit += ability.OnNewUnitSpawned;
                    else
                        onNewUnit += ability.OnNewUnitSpawned;
                    break;
                case TriggerType.OnDamage:
                    if (undo)
                        onDamage += ability.UndoAbility;
                    else
                        onDamage += ability.DoAbility;
                    break;
                case TriggerType.OnDeath:
                    if (undo)
                        onDeath += ability.UndoAbility;
                    else
                        onDeath += ability.DoAbility;
                    break;
                case TriggerType.OnSpawn:
                    if (undo)
                        onSpawn += ability.UndoAbility;
                    else
                        onSpawn += ability.DoAbility;
                    break;
                case TriggerType.OnTrigger:
                    if (undo)
                        onTrigger += ability.UndoAbility;
                    else
                        onTrigger += ability.DoAbility;
                    break;
                case TriggerType.OnKill:
                    if (undo)
                        onKill += ability.UndoAbility;
                    else
                        onKill += ability.DoAbility;
                    break;
                case TriggerType.OnHit:
                    if (undo)
                        onHit += ability.UndoAbility;
                    else
                        onHit += ability.DoAbility;
                    break;
            }
        }

        private void UnhookCallback(ref IAbility ability, TriggerType trigger, bool undo) {
            switch (trigger) {
                case TriggerType.OnNewUnit:
                    if (undo)
                        onNewUnit -= ability.OnNewUnitSpawned;
                    else
                        onNewUnit -= ability.OnNewUnitSpawned;
                    break;
                case TriggerType.OnDamage:
                    if (undo)
                        onDamage -= ability.UndoAbility;
                    else
                        onDamage -= ability.DoAbility;
                    break;
                case TriggerType.OnDeath:
                    if (undo)
                        onDeath -= ability.UndoAbility;
                    else
                        onDeath -= ability.DoAbility;
                    break;
                case TriggerType.OnSpawn:
                    if (undo)
                        onSpawn -= ability.UndoAbility;
                    else
                        onSpawn -= ability.DoAbility;
                    break;
                case TriggerType.OnTrigger:
                    if (undo)
                        onTrigger -= ability.UndoAbility;
                    else
                        onTrigger -= ability.DoAbility;
                    break;
                case TriggerType.OnKill:
                    if (undo)
                        onKill -= ability.UndoAbility;
                    else
                        onKill -= ability.DoAbility;
                    break;
                case TriggerType.OnHit:
                    if (undo)
                        onHit -= ability.UndoAbility;
                    else
                        onHit -= ability.DoAbility;
                    break;
            }
        }

        public void Init(Spell spell) {
            _spell = spell;

            // Clients return here, so on a client no callbacks are hooked, onSpawn never fires and
            // the abilities' Init is never called.
            if (!_spell.isServer) {
                return;
            }

            // Passing false skips the dead check, so onDeath abilities still run when IsDead
            // already reports true. Exit then removes the static new-unit subscription and exits
            // each ability.
            _spell.Health.DeathCallback += (go) =>
            {
                SafeEventCall(onDeath, _spell, false);

                Exit();
            };

            _spell.Health.DamageCallback += (dmg) => {
                SafeEventCall(onDamage, _spell);
            };

            // A static event holds this handler until Exit removes it.
            UnitManager.NewUnitCallback += NewUnit;
            // onSpawn fires before the abilities' own Init calls below.
            SafeEventCall(onSpawn, _spell);

            foreach (var ability in abilities) {
                ability.Init(spell);
            }
        }

        /// <summary>
        /// Does not raise onTrigger here; unless the spell is Frozen, it passes the spell's
        /// GameObject to playerNet.TriggerSpell.
        /// </summary>
        public void Trigger() {
            if (!_spell.effects.IsFlagSet(Spell.Effects.Frozen)) {
                ProfileManager.Instance.playerNet.TriggerSpell(_spell.gameObject);
            }
        }

        public void Enable() {
            foreach (var ability in abilities) {
                ability.OnEnable();
            }
        }

        public void Disable() {
            foreach (var ability in abilities) {
                ability.OnDisable();
            }
        }

        /// <summary>
        /// onTrigger is skipped while the spell is dead, but the one-shot OnTrigger subscribers run
        /// regardless.
        /// </summary>
        public void NetTrigger() {
            SafeEventCall(onTrigger, _spell);

            if (OnTrigger != null) {
                OnTrigger.Invoke();
                OnTrigger = null;
            }
        }

        public void Exit() {
            UnitManager.NewUnitCallback -= NewUnit;

            for (int i = 0; i < abilities.Count; i++) {
                abilities[i].Exit();
            }
        }

        /// <summary>
        /// Ignores the handler's own spell. The new unit comes first and the owner second, matching
        /// OnNewUnitSpawned(unit, spell).
        /// </summary>
        private void NewUnit(Spell unit) {
            if (unit != _spell) {
                SafeEventCall(onNewUnit, unit, _spell);
            }
        }

        public void TargetKilled() {
            SafeEventCall(onKill, _spell);
        }

        /// <summary>
        /// onHit listeners receive the handler's own spell; targetHit is not forwarded.
        /// </summary>
        public void OnHit(Spell targetHit) {
            SafeEventCall(onHit, _spell);
        }


        /// <summary>
        /// blockDead defaults to true, so calls are dropped while the spell is dead. The null check
        /// covers events with no subscribers. _spell must be set by Init first, or reading its
        /// Health throws.
        /// </summary>
        private void SafeEventCall(AbilityFunction func, bool blockDead = true) {
            if (blockDead) {
                if (_spell.Health.IsDead()) {
                    return;
                }
            }

            if (func != null) {
                func();
            }
        }

        private void SafeEventCall<T>(AbilityFunction<T> func, T arg, bool blockDead = true) {
            if (blockDead) {
                if (_spell.Health.IsDead()) {
                    return;
                }
            }

            if (func != null) {
                func(arg);
            }
        }

        private void SafeEventCall<T1, T2>(AbilityFunction<T1, T2> func, T1 arg1, T2 arg2, bool blockDead = true) {
            if (blockDead) {
                if (_spell.Health.IsDead()) {
                    return;
                }
            }

            if (func != null) {
                func(arg1, arg2);
            }
        }
    }
}
