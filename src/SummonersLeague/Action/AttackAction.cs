/*
 * Attack behaviour that runs once per 1/atkspd seconds while the spell's target is alive and
 * within atkrng. On each run it flags the spell as Attacking and triggers the attack animation.
 * Damage comes straight from Act when the attack clip has no OnAttackEvent; otherwise an animation
 * event calls DoDamage(string). DoDamage either passes a projectile to SpawnProjectileCallback
 * subscribers or applies Health damage directly. Healers use the same path with negated damage and
 * stop once the target is not injured.
 */
using System;
using System.Linq;
using UnityEngine;
using SummonersLeague.Utils;

namespace SummonersLeague.Action
{
    public class AttackAction : Action
    {
        private bool isAtk;
        private bool isHealer;

        public string attackAnimationName = "Attack";

        private bool hasAnimation;
        private bool hasAnimationEvent;

        public delegate void SpawnProjectile(Projectiles.Type projectileType, uint targetID, Vector3 projectilePosition, float damage, bool ignoreEvasion);
        private SpawnProjectile spawnProjectileCallback;
        public event SpawnProjectile SpawnProjectileCallback
        {
            add
            {
                // Adding the same handler twice is ignored, so one handler is never invoked twice
                // per projectile.
                if (spawnProjectileCallback == null || !spawnProjectileCallback.GetInvocationList().Contains(value))
                {
                    spawnProjectileCallback += value;
                }
            }
            remove
            {
                spawnProjectileCallback -= value;
            }
        }

        private GameObject projectileSpawn;

        /// <summary>
        /// Compared with animation event arguments in DoDamage(string); attackAnimationName instead
        /// names the clip and animator state.
        /// </summary>
        private string animationName = string.Empty;

        public AttackAction(string animationName, Data data, bool isHealer = false) : base(Type.Attack, data)
        {
            this.animationName = animationName;
            this.isHealer = isHealer;
        }

        public override void Init(ref Spell self)
        {
            // self is set first because CheckForAnimation and FindProjectileSpawn read it before
            // base.Init assigns it again and activates the coroutine.
            this.self = self;

            // Check for animation
            CheckForAnimation();

                // find projectile spawn from spell hierarchy
            projectileSpawn = FindProjectileSpawn();

            base.Init(ref self);
        }

        public override bool Act()
        {
            // Stop attacking if target is dead or if we are dead
            if (self.Target == null || self.Target.Health.IsDead() || self.Health.IsDead() || (isHealer && !self.Target.Health.IsInjured()))
            {
                self.effects.UnsetFlag(Spell.Effects.Attacking);
                return false;
            }

            // A zero attack speed ends the action without touching UpdateInterval, which avoids
            // the division below.
            if (self.Data.atkspd == 0f)
            {
                return false;
            }
            // E.g. atkspd 2 gives 0.5 seconds between Act calls; setting the interval on every
            // tick also restarts the wait from now.
            UpdateInterval = 1f / self.Data.atkspd;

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
                        // With isAtk set, the next tick only clears it. A new trigger therefore
                        // comes at most every second tick, and only when no attack or CastSupport
                        // state is current or next on layer 0.
                        self.TriggerAnimation(Utils.Hashes.Attack);
                    }
                    else
                    {
                        isAtk = false;
                    }
                }

                // Call animation event if animation doesn't exist OR animation doesn't contain the event
                if (!hasAnimationEvent)
                {
                    // Without an OnAttackEvent on the clip, damage lands on every in-range tick,
                    // regardless of the animation's timing.
                    DoDamage();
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
            // if the attack animation doesn't exist, do damage immediately
            foreach (AnimationClip clip in self.Animator.runtimeAnimatorController.animationClips)
            {
                // Clip names are matched ignoring case, and only the first matching clip is
                // checked for the event.
                if (String.Compare(clip.name, attackAnimationName, true) == 0)
                {
                    hasAnimation = true;

                    // Check for animation event
                    foreach (AnimationEvent @event in clip.events)
                    {
                        if (String.Compare(@event.functionName, "OnAttackEvent", true) == 0)
                        {
                            hasAnimationEvent = true;
                            break;
                        }
                    }
                    break;
                }
            }
        }

        // called in animation events
        public void DoDamage(string animationName)
        {
            // Only events naming this action's animationName, in any case, deal damage.
            if (string.Compare(animationName, this.animationName, true) == 0)
            {
                DoDamage();
            }
        }

        public void DoDamage()
        {
            if (self.Target == null || self.Target.Health == null || self.Target.Health.IsDead())
            {
                return;
            }
            uint targetID = self.Target.netId.Value;
            Vector3 projectilePosition = projectileSpawn.transform.position;

            // check if spell has a projectile associated to it
            if (self.Data.projectile != Projectiles.Type.None)
            {
                // Healers pass negated damage, e.g. dmg 15 becomes -15, and ignoreEvasion is
                // always false on this path.
                spawnProjectileCallback(self.Data.projectile, targetID, projectilePosition, isHealer ? -self.Data.dmg : self.Data.dmg, false);
            }
            else
            {
                Health.Damage damage = new Health.Damage { damage = isHealer ? -self.Data.dmg : self.Data.dmg };
                // Direct heals carry IgnoreEvasion, unlike heals sent as projectiles.
                if (isHealer) damage.modifiers.SetFlag(Health.Damage.Modifier.IgnoreEvasion);
                self.Target.Health.DoDamage(damage);
                // A direct hit is handled like a projectile arriving at the target, so a kill is
                // processed at once.
                OnProjectileHit(self.Target.gameObject);
            }
        }

        private GameObject FindProjectileSpawn()
        {
            // default to our transform
            GameObject projectileSpawn = self.gameObject;

            // find projectile spawn
            Transform[] transforms = self.GetComponentsInChildren<Transform>();
            // The loop does not stop early, so the last transform tagged ProjectileSpawn wins;
            // with none, the spell's own object is used.
            foreach (Transform child in transforms)
            {
                if (child.CompareTag("ProjectileSpawn"))
                {
                    projectileSpawn = child.gameObject;
                }
            }
            return projectileSpawn;
        }

        public void OnProjectileHit(GameObject target)
        {
            if (self.Target == null)
            {
                return;
            }

            // If this is not the projectile for our target, return
            if (self.Target.gameObject != target)
            {
                // Hits on anything other than the current target are ignored, e.g. a projectile
                // arriving after the target changed.
                return;
            }

            Health targetHealth = self.Target.GetComponent<Health>();
            if (targetHealth == null)
            {
                return;
            }

            if (targetHealth.IsDead())
            {
                // A dead target stops the attack animation and clears ManualTarget, so the spell
                // can drop that target.
                self.TriggerAnimation(Utils.Hashes.StopAttack);

                // Set to drop target
                self.effects.UnsetFlag(Spell.Effects.ManualTarget);
            }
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

            // A CastSupport state on layer 0 also counts as busy, so no attack is triggered over a
            // support cast.
            if (self.Animator.GetCurrentAnimatorStateInfo(0).IsName("CastSupport")
                || self.Animator.GetCurrentAnimatorStateInfo(0).IsTag("CastSupport")
                || self.Animator.GetNextAnimatorStateInfo(0).IsName("CastSupport")
                || self.Animator.GetNextAnimatorStateInfo(0).IsTag("CastSupport"))
            {
                isAnimPlaying = true;
            }
            return isAnimPlaying;
        }
    }
}
