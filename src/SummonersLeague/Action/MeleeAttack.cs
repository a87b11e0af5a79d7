/*
 * Melee attack or heal for a spell. While the target is alive and within atkrng, Act flags
 * Attacking and fires the melee or generic attack trigger. It then either deals damage itself or
 * leaves that to a "Melee" animation event calling DoDamage(string). Act polls with a zero
 * interval and lengthens the wait to 1/atkspd only when it starts an attack or deals damage.
 * DoDamage re-checks range and life before each hit, and OnEntered copies the action's target,
 * range and damage parameters into the spell before a group runs Act.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SummonersLeague.Utils;

namespace SummonersLeague.Action
{
    public class MeleeAttack : Action, IGroupedAction
    {
        protected const string MeleeAttackAnimationName = "MeleeAttack";
        protected const string FallbackAnimationName = "Attack";
        protected const string CastSupportAnimationName = "CastSupport";

        private bool isAtk;
        private bool isHealer;

        public string attackAnimationName = "Attack";
        /// <summary>
        /// Stays int.MinValue until CheckForAnimation finds an Attack or MeleeAttack animator
        /// parameter.
        /// </summary>
        protected int attackAnimationHash = int.MinValue;

        private bool hasAnimation;
        private bool hasAnimationEvent;

        public MeleeAttack(Data data, bool isHealer = false) : base(Type.MeleeAttack, data)
        {
            this.isHealer = isHealer;
        }

        public override void Init(ref Spell self)
        {
            // The base Init runs first here, so self is set before CheckForAnimation reads the
            // Animator.
            base.Init(ref self);

            CheckForAnimation();
        }

        public override bool Act()
        {
            // Stop attacking if target is dead or if we are dead
            if (self.Target == null ||
                self.Target.Health.IsDead() ||
                self.Health.IsDead())
            {
                self.effects.UnsetFlag(Spell.Effects.Attacking);
                return false;
            }

            if (isHealer && !self.Target.Health.IsInjured())
            {
                self.effects.UnsetFlag(Spell.Effects.Attacking);
                // Returns true, which ends an ActionGroup pass, only while the targeting system
                // still has potential targets for the current valid target ID.
                return self.TargettingSystem.HasPotentialTargets(self.TargettingSystem.ValidTargetID);
            }

            if (self.Data.atkspd == 0f)
            {
                return false;
            }
            // The interval is reset to zero on every tick; only the two branches below that start
            // an attack or deal damage restore a wait of 1/atkspd, e.g. atkspd 1.25 gives 0.8
            // seconds.
            UpdateInterval = 0f;

            // Fire event
            if (General.InRange(self, self.Target, self.Data.atkrng))
            {
                self.effects.SetFlag(Spell.Effects.Attacking);
                // Trigger animation if it exists
                if (hasAnimation)
                {
                    // Check if any attack animation is playing
                    if (!isPlayingAttackAnimation() && !isAtk)
                    {
                        // Reset some flags
                        isAtk = true;
                        self.TriggerAnimation(attackAnimationHash);
                        UpdateInterval = 1f / self.Data.atkspd;
                    }
                    else
                    {
                        // A tick that could not trigger clears isAtk, so triggers come at most
                        // every second attempt and never over a playing attack or CastSupport
                        // state.
                        isAtk = false;
                    }
                }

                // Call animation event if animation doesn't exist OR animation doesn't contain the event
                if (!hasAnimationEvent)
                {
                    DoDamage();
                    UpdateInterval = 1f / self.Data.atkspd;
                }
            }
            else
            {
                self.effects.UnsetFlag(Spell.Effects.Attacking);
            }
            return true;
        }

        private void CheckForAnimation()
        {
            // A MeleeAttack parameter wins over Attack: finding it renames the state and stops the
            // search, while Attack only sets the hash and keeps looking.
            foreach (AnimatorControllerParameter param in self.Animator.parameters)
            {
                if (param.name == attackAnimationName)
                {
                    hasAnimation = true;
                    attackAnimationHash = Utils.Hashes.Attack;
                }
                else if (param.name == MeleeAttackAnimationName)
                {
                    hasAnimation = true;
                    attackAnimationName = MeleeAttackAnimationName;
                    attackAnimationHash = Utils.Hashes.MeleeAttack;
                    break;
                }
            }

            // if the attack animation doesn't exist, do damage immediately
            foreach (AnimationClip clip in self.Animator.runtimeAnimatorController.animationClips)
            {
                // The "Attack" clip is also accepted, so an event on it still delays damage for a
                // MeleeAttack trigger; a clip named as the trigger decides, wherever it is listed.
                bool triggerClip = String.Compare(clip.name, attackAnimationName, true) == 0;
                if(triggerClip ||
                    String.Compare(clip.name, FallbackAnimationName, true) == 0)
                {
                    hasAnimation = true;
                    hasAnimationEvent = false;

                    // Check for animation event
                    foreach (AnimationEvent @event in clip.events)
                    {
                        if (String.Compare(@event.functionName, "OnAttackEvent", true) == 0)
                        {
                            hasAnimationEvent = true;
                            break;
                        }
                    }
                    if (triggerClip) break;
                }
            }
        }

        // called in animation events
        public void DoDamage(string animationName)
        {
            // Only events whose argument is "Melee", in any case, deal damage; the action's
            // animation names are not compared.
            if (string.Compare(animationName, "Melee", true) == 0)
            {
                DoDamage();
            }
        }

        public void DoDamage()
        {
            if (self.Target == null)
            {
                return;
            }

            // target out of range
            if (!General.InRange(self, self.Target, self.Data.atkrng))
            {
                return;
            }

            // target dead
            if (self.Target.Health.IsDead())
            {
                return;
            }

            // attacker dead for longer than 0.5 seconds (to account for the die animation)
            if (self.Health.IsDead() && self.Health.GetTimeSinceDeath() > TimeSpan.FromSeconds(0.5))
            {
                return;
            }

            // Reaching this point with a dead attacker means death was at most 0.5 seconds ago,
            // e.g. 0.3, so a blow already under way still lands.
            Health.Damage damage = new Health.Damage();
            // Healers send negated damage, e.g. dmg 20 becomes -20.
            damage.damage = isHealer ? -self.Data.dmg : self.Data.dmg;

            // healers default to True Damage
            if (isHealer)
            {
                damage.modifiers.SetFlag(Health.Damage.Modifier.IgnoreEvasion);
            }

            // The ability handler is told of the hit before the damage is applied.
            self.abilityHandler.OnHit(self.Target);

            self.Target.Health.DoDamage(damage, OnKill);
            ProfileManager ins = ProfileManager.Instance;
            // An empty PunchSound falls back to "Big_hit"; the sound is requested through the
            // profile manager's player network object.
            if (self.PunchSound == "") ins.playerNet.CallCmdPlaySound("Big_hit",0);
            else ins.playerNet.CallCmdPlaySound(self.PunchSound,0);
            // Attacking is cleared after each hit, and Act sets it again on its next in-range
            // tick.
            self.effects.UnsetFlag(Spell.Effects.Attacking);
        }

        /// <summary>
        /// Passed to Health.DoDamage and given the killed object; it tells the ability handler and
        /// clears ManualTarget so the spell can drop the dead target.
        /// </summary>
        private void OnKill(GameObject killedTarget)
        {
            self.abilityHandler.TargetKilled();
            self.effects.UnsetFlag(Spell.Effects.ManualTarget);
        }

        private bool isPlayingAttackAnimation()
        {
            bool isAnimPlaying = false;
            if (self.Animator.GetCurrentAnimatorStateInfo(0).IsName(attackAnimationName)
                || self.Animator.GetCurrentAnimatorStateInfo(0).IsTag(attackAnimationName)
                || self.Animator.GetNextAnimatorStateInfo(0).IsName(attackAnimationName)
                || self.Animator.GetNextAnimatorStateInfo(0).IsTag(attackAnimationName))
            {
                isAnimPlaying = true;
            }

            if (self.Animator.GetCurrentAnimatorStateInfo(0).IsName(CastSupportAnimationName)
                || self.Animator.GetCurrentAnimatorStateInfo(0).IsTag(CastSupportAnimationName)
                || self.Animator.GetNextAnimatorStateInfo(0).IsName(CastSupportAnimationName)
                || self.Animator.GetNextAnimatorStateInfo(0).IsTag(CastSupportAnimationName))
            {
                isAnimPlaying = true;
            }
            return isAnimPlaying;
        }

        public override void OnEntered()
        {
            int? newTargetID = null;
            foreach (KeyValuePair<Parameter, float> parameter in this.data.parameters)
            {
                switch (parameter.Key)
                {
                    case Parameter.TargetID:
                        // Parameters are floats; the target ID and damage are rounded, e.g. 12.6
                        // becomes 13.
                        newTargetID = Mathf.RoundToInt(parameter.Value);
                        break;
                    case Parameter.Range:
                        // Range and damage are edited on a local copy of self.Data and written
                        // back by assigning the whole value.
                        SpellData rangeData = self.Data;
                        rangeData.atkrng = parameter.Value;
                        self.Data = rangeData;
                        break;
                    case Parameter.Damage:
                        SpellData damageData = self.Data;
                        damageData.dmg = Mathf.RoundToInt(parameter.Value);
                        self.Data = damageData;
                        break;
                }
            }

            // The targeting system's valid target is replaced only when a TargetID parameter was
            // present.
            if (newTargetID != null)
            {
                self.TargettingSystem.ValidTargetID = (newTargetID != null ? (int)newTargetID : 0);
            }
        }
    }
}
