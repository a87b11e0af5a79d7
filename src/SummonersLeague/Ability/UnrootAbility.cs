/*
 * Switches a spell between rooted and unrooted. Root (UndoAbility) disables actions, sets
 * Stealthed and Inactive, stops navigation, sets avoidance priority to 0 after saving it, and
 * multiplies the owning player's ManaRate by ManaBoost (default 1.15). Unroot (DoAbility, also run
 * whenever another unit spawns) reverses each step and plays an awakening sound, which OnEnable
 * and OnDisable pause and resume.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Networking;
using SummonersLeague.Utils;

namespace SummonersLeague.Ability
{
    public class UnrootAbility : AbilityBase
    {
        /// <summary>
        /// Starts false, so an Unroot before any Root does nothing. The guards pair each mana
        /// multiply with one divide: a ManaRate of 10 becomes 11.5 when rooted and returns to 10
        /// when unrooted.
        /// </summary>
        private bool rooted = false;
        private int prio;

        private PoolableReference<AudioObject> awakeningRef;

        public UnrootAbility(Information information) : base(information) {}

        /// <summary>
        /// Resumes and then stops the nav mesh components, leaving them stopped after Init.
        /// </summary>
        public override void Init(Spell spell) {
            base.Init(spell);
            spell.ResumeNavMeshComponents();
            spell.StopNavMeshComponents();
        }
			
        /// <summary>
        /// Resumes the awakening sound only if it is currently paused.
        /// </summary>
        public override void OnEnable() {
            if (awakeningRef != null) {
                var awaking = awakeningRef.Get();

                if (awaking != null && awaking.IsPaused(true))
                    awaking.Unpause();
            }
        }

        public override void OnDisable() {
            if (awakeningRef != null) {
                var awaking = awakeningRef.Get();

                if (awaking != null)
                    awaking.Pause();
            }
        }

        public override void DoAbility(Spell spell) {
            Unroot(spell);
        }

        public override void OnNewUnitSpawned(Spell unit, Spell spell) {
            DoAbility(spell);
        }

        public override void UndoAbility(Spell spell) {
            Root(spell);
        }

        private void Unroot(Spell spell) {
            if (!rooted) {
                return;
            }

            rooted = false;

            spell.effects.UnsetFlag(Spell.Effects.Stealthed);
            spell.effects.UnsetFlag(Spell.Effects.Inactive);
            spell.EnableActions(true, false);
            spell.PauseAnimations(false);
            spell.ResumeNavMeshComponents();

            NavMeshAgent agent = spell.GetComponent<NavMeshAgent>();
            // Restores the priority that Root saved.
            agent.avoidancePriority = prio;

            spell.Animator.SetTrigger(Hashes.Unroot);

            float manaBoost = 0f;
            // TryGetValue sets 0 on failure, so the default must be assigned explicitly.
            if (!_info.parameters.TryGetValue("ManaBoost", out manaBoost))
                manaBoost = 1.15f;

            // The spell's clientID is used as a NetworkInstanceId to find the owning player's
            // object and its Mana.
            ClientScene.FindLocalObject(new NetworkInstanceId(spell.clientID)).GetComponent<Mana>().ManaRate /= manaBoost;
            // Kept so that OnEnable and OnDisable can pause and resume this sound.
            awakeningRef = new PoolableReference<AudioObject>(AudioController.Play("Timberhulk_awakening"));
        }

        private void Root(Spell spell) {
            if (rooted) {
                return;
            }

            rooted = true;

            spell.EnableActions(false, false);
            spell.effects.SetFlag(Spell.Effects.Stealthed);
            spell.effects.SetFlag(Spell.Effects.Inactive);
            spell.StopNavMeshComponents();

            NavMeshAgent agent = spell.GetComponent<NavMeshAgent>();

            // Saved before being set to 0 so that Unroot can restore it.
            prio = agent.avoidancePriority;
            agent.avoidancePriority = 0;

            float manaBoost = 0f;
            if (!_info.parameters.TryGetValue("ManaBoost", out manaBoost))
                manaBoost = 1.15f;

            ClientScene.FindLocalObject(new NetworkInstanceId(spell.clientID)).GetComponent<Mana>().ManaRate *= manaBoost;
        }
    }
}
