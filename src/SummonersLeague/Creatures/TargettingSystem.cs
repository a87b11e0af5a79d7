using System.Collections;
using UnityEngine;
using SummonersLeague.Utils;

namespace SummonersLeague.Creatures
{
    /// <summary>
    /// Picks a spell's target every interval through GetTargetCallback, among the units that the
    /// data's ValidTargets[ValidTargetID] allows. A taunter set by SetTarget holds while the spell
    /// is Taunted; a target picked by hand (press on one's own unit, release over another) holds
    /// while the spell keeps the ManualTarget flag and the target stays valid. Two taps on one's own
    /// unit within DoubleTapTime trigger its ability, as the tutorial's double-tap hint shows.
    /// </summary>
    public class TargettingSystem
    {
        public event Spell.GetClosestTarget GetTargetCallback;

        public int ValidTargetID { get; set; }

        private Spell spell;
        private float interval;
        private CoroutineWrapper targetRoutine;
        private Spell taunter;
        private FlagEnumContainer<ValidTarget> taunterMask;
        private bool pressed;
        private float lastTap = float.MinValue;
        private const float DoubleTapTime = 0.5f;

        public TargettingSystem(Spell spell, float interval)
        {
            this.spell = spell;
            this.interval = interval;
            targetRoutine = new CoroutineWrapper(spell);
        }

        private FlagEnumContainer<ValidTarget> Mask
        {
            get
            {
                FlagEnumContainer<ValidTarget> mask;
                return spell.Data.ValidTargets.TryGetValue(ValidTargetID, out mask) ? mask : null;
            }
        }

        /// <summary>
        /// Picks a target at once, so that a new unit does not wait an interval for its first.
        /// </summary>
        public void Init()
        {
            UpdateTarget();
        }

        public void StartTargetting()
        {
            targetRoutine.Start(TargetRoutine());
        }

        public void StopTargetting()
        {
            targetRoutine.Stop();
        }

        public bool HasPotentialTargets(int validTargetID)
        {
            FlagEnumContainer<ValidTarget> mask;
            return spell.Data.ValidTargets.TryGetValue(validTargetID, out mask) && UnitManager.GetAllUnits().Exists(unit => Allows(unit, mask));
        }

        public void SetTarget(Spell target, FlagEnumContainer<ValidTarget> mask)
        {
            taunter = target;
            taunterMask = mask;
        }

        public void OnPointerDown()
        {
            pressed = ProfileManager.Instance.playerNet != null && spell.clientID == ProfileManager.Instance.playerNet.netId.Value;
        }

        public void OnPointerUp()
        {
            if (!pressed)
                return;
            pressed = false;

            Vector3 point = Input.touchCount > 0 ? (Vector3)Input.GetTouch(0).position : Input.mousePosition;
            RaycastHit hit;
            if (!Physics.Raycast(Camera.main.ScreenPointToRay(point), out hit))
                return;

            Spell target = hit.collider.GetComponentInParent<Spell>();
            if (target == spell)
            {
                bool doubleTap = Time.time - lastTap <= DoubleTapTime;
                lastTap = doubleTap ? float.MinValue : Time.time;
                if (doubleTap)
                    spell.abilityHandler.Trigger();
            }
            else if (Allows(target, Mask))
            {
                spell.effects.SetFlag(Spell.Effects.ManualTarget);
                spell.Target = target;
            }
        }

        /// <summary>
        /// The nearest unit the predicate accepts, or null.
        /// </summary>
        public static GameObject GetClosestTarget(Spell spell, UnitManager.IsAppropriateTarget<Spell> isAppropriateTarget)
        {
            GameObject closest = null;
            float closestDistance = float.MaxValue;
            foreach (Spell unit in UnitManager.GetAllUnits<Spell>(isAppropriateTarget, spell))
            {
                float distance = (unit.transform.position - spell.transform.position).sqrMagnitude;
                if (distance < closestDistance)
                {
                    closest = unit.gameObject;
                    closestDistance = distance;
                }
            }
            return closest;
        }

        private IEnumerator TargetRoutine()
        {
            while (true)
            {
                UpdateTarget();
                yield return Yielder.WaitForSeconds(interval);
            }
        }

        private void UpdateTarget()
        {
            if (spell.effects.IsFlagSet(Spell.Effects.Taunted) && Allows(taunter, taunterMask))
            {
                spell.Target = taunter;
                return;
            }
            if (spell.effects.IsFlagSet(Spell.Effects.ManualTarget) && Allows(spell.Target, Mask))
                return;

            spell.effects.UnsetFlag(Spell.Effects.ManualTarget);
            GameObject target = GetTargetCallback != null ? GetTargetCallback(spell, IsAppropriateTarget) : null;
            spell.Target = target != null ? target.GetComponent<Spell>() : null;
        }

        private bool IsAppropriateTarget(Spell unit, Spell self)
        {
            return Allows(unit, Mask);
        }

        /// <summary>
        /// A living other unit of the kind (minion, summoner), side (friendly, hostile) and state
        /// (damaged) the mask names; a stealthed enemy only if the mask has Stealth.
        /// </summary>
        private bool Allows(Spell unit, FlagEnumContainer<ValidTarget> mask)
        {
            if (unit == null || mask == null || unit == spell || unit.Health.IsDead())
                return false;

            bool friendly = unit.clientID == spell.clientID;
            return (UnitManager.IsSummoner(unit) ? mask == ValidTarget.Summoner : mask == ValidTarget.Minion)
                && (friendly ? mask == ValidTarget.Friendly : mask == ValidTarget.Hostile)
                && (mask != ValidTarget.Damaged || unit.Health.IsInjured())
                && (friendly || mask == ValidTarget.Stealth || !unit.effects.IsFlagSet(Spell.Effects.Stealthed));
        }
    }
}
