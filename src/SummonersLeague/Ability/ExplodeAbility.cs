/*
 * Makes a spell explode once. DoAbility picks a delay from the length of the Explode animation
 * clip, else the Death clip, else zero. It schedules a coroutine that spawns an explosion dealing
 * the spell's current health, then sets the destroy effect, kills the spell and swells it. The
 * startedExplosion flag blocks any repeat for the life of this instance.
 */
using System.Collections;
using UnityEngine;
using SummonersLeague.Utils;

namespace SummonersLeague.Ability
{
    public class ExplodeAbility : AbilityBase
    {
        private bool startedExplosion = false;
        private string explodeAnimationName = "Explode";

        private float blastStrength = 1.0f;
        private float blastSpeed = 3.0f;

        public ExplodeAbility(Information information) : base(information) {}

        public override void OnNewUnitSpawned(Spell unit, Spell spell) {
            DoAbility(spell);
        }

        public override void DoAbility(Spell spell) {
            if (startedExplosion) {
                return;
            }

            startedExplosion = true;

            AnimationClip animationClip = CheckForAnimation(spell, explodeAnimationName);
            float time = 0f;

            if (animationClip != null) {
                time = animationClip.length;
            } else {
                animationClip = CheckForAnimation(spell, "Death");

                if (animationClip != null) {
                    time = animationClip.length;
                }
            }

            float range = 0f;
            // When Range is missing, TryGetValue leaves range at 0.
            _info.parameters.TryGetValue("Range", out range);
            // The coroutine runs on GameManager because coroutines on the spell stop when it is
            // destroyed. Damage is current health (0 without Health), read before Kill below.
            GameManager.Instance.StartCoroutine(DelayedExplosion(time, spell.transform.position, range, spell.Health != null ? spell.Health.CurHealth : 0));

            // Without a Health component the explosion is still scheduled, but the spell is not
            // killed and no destroy effect is set.
            Health hp = spell.GetComponent<Health>();

            if (hp != null) {
                spell.DestroyEffectName = "ExplosionEffect";
                // The effect is scaled to the diameter: range 1.5 gives 3.
                spell.DestroyEffectScale = range * 2;

                hp.Kill();

                spell.Effect.Swell(1.75f);
            }
        }

        private IEnumerator DelayedExplosion(float delay, Vector3 position, float range, int damage) {
            yield return Yielder.WaitForSeconds(delay);

            // Minimum and maximum damage are equal, so the blast deals a fixed amount.
            int maxDmg = damage;
            int minDmg = damage;

            ProfileManager.Instance.playerNet.CmdSpawnExplosion(position, range, maxDmg, minDmg, null);
            ProfileManager.Instance.playerNet.CmdPlaySound("Beholder_explosion", 0f);
        }

        /// <summary>
        /// Returns the first clip whose name matches case-insensitively, or null. The spell's
        /// Animator and its controller must be non-null.
        /// </summary>
        private AnimationClip CheckForAnimation(Spell spell, string animationName) {
            AnimationClip animationClip = null;

            foreach (var animClip in spell.Animator.runtimeAnimatorController.animationClips) {
                if (string.Compare(animClip.name, animationName, true) == 0) {
                    animationClip = animClip;
                    break;
                }
            }

            return animationClip;
        }

        /// <summary>
        /// xyz carries the centre and w the range. The distance is measured to the target's
        /// collider edge: centre distance 3 with radius 0.5 gives 2.5, which is within a range of
        /// 2.5. Dead targets are excluded.
        /// </summary>
        private bool IsWithinRange(Spell target, Vector4 positionAndRange) {
            Vector3 position = new Vector3(positionAndRange.x, positionAndRange.y, positionAndRange.z);
            float range = positionAndRange.w;

            float dist = (position - target.transform.position).magnitude - target.Collider.radius;

            if (dist > range) {
                return false;
            }

            if (target.Health.IsDead()) {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Waits one frame, then moves over fixed steps. At blastSpeed 3 the move takes about a
        /// third of a second. Using Mathf.Sqrt(t) makes it fast at first and slower near the end.
        /// Lerp clamps overshoot, and the final line sets endPos exactly.
        /// </summary>
        private IEnumerator PushBackSpell(GameObject target, Vector3 dir) {
            yield return null;

            float t = 0;

            Vector3 startPos = target.transform.position;
            Vector3 endPos = startPos + dir * blastStrength;

            while (t < 1.0f) {
                yield return new WaitForFixedUpdate();
                t += Time.fixedDeltaTime * blastSpeed;

                target.transform.position = Vector3.Lerp(startPos, endPos, Mathf.Sqrt(t));
            }
            target.transform.position = endPos;
        }
    }
}
