using UnityEngine;

namespace SummonersLeague.Utils.Yielders
{
    /// <summary>
    /// Waits the given seconds, or less when Impulse() is called.
    /// </summary>
    public class WaitForSecondsOrImpulse : CustomYieldInstruction
    {
        private float endTime;
        private bool impulse;

        public WaitForSecondsOrImpulse(float seconds)
        {
            endTime = Time.time + seconds;
        }

        public void Impulse()
        {
            impulse = true;
        }

        public override bool keepWaiting { get { return !impulse && Time.time < endTime; } }
    }

    /// <summary>
    /// Waits for the next unit of the team to register with UnitManager and hands it to the
    /// callback.
    /// </summary>
    public class WaitUntilUnitSpawned : CustomYieldInstruction
    {
        private uint team;
        private System.Action<Spell> onSpawned;
        private bool spawned;

        public WaitUntilUnitSpawned(uint team, System.Action<Spell> onSpawned)
        {
            this.team = team;
            this.onSpawned = onSpawned;
            UnitManager.NewUnitCallback += OnNewUnit;
        }

        private void OnNewUnit(Spell unit)
        {
            if (unit.clientID != team) return;
            UnitManager.NewUnitCallback -= OnNewUnit;
            spawned = true;
            if (onSpawned != null) onSpawned(unit);
        }

        public override bool keepWaiting { get { return !spawned; } }
    }

    /// <summary>
    /// Waits until the factory casts a spell, or a unit of the factory's team registers (a minion
    /// cast announced before this wait began).
    /// </summary>
    public class WaitUntilSpellCasted : CustomYieldInstruction
    {
        private CreatureFactory factory;
        private uint team;
        private bool casted;

        public WaitUntilSpellCasted(CreatureFactory factory)
        {
            this.factory = factory;
            team = factory.GetComponent<PlayerNetwork>().netId.Value;
            factory.SpellCastedCallback += OnCasted;
            UnitManager.NewUnitCallback += OnNewUnit;
        }

        private void OnNewUnit(Spell unit)
        {
            if (unit.clientID == team) OnCasted(unit);
        }

        private void OnCasted(Spell spell)
        {
            factory.SpellCastedCallback -= OnCasted;
            UnitManager.NewUnitCallback -= OnNewUnit;
            casted = true;
        }

        public override bool keepWaiting { get { return !casted; } }
    }

    /// <summary>
    /// Waits until the two units are within range of each other, or either is gone or dead.
    /// </summary>
    public class WaitUntilInRange : CustomYieldInstruction
    {
        private Spell spell;
        private Spell target;
        private float range;

        public WaitUntilInRange(Spell spell, Spell target, float range)
        {
            this.spell = spell;
            this.target = target;
            this.range = range;
        }

        public override bool keepWaiting
        {
            get { return spell != null && target != null && !spell.Health.IsDead() && !target.Health.IsDead() && !General.InRange(spell, target, range); }
        }
    }

    /// <summary>
    /// Waits until the unit's abilities are triggered.
    /// </summary>
    public class WaitUntilTrigger : CustomYieldInstruction
    {
        private bool triggered;

        public WaitUntilTrigger(Spell spell)
        {
            spell.abilityHandler.OnTrigger += () => triggered = true;
        }

        public override bool keepWaiting { get { return !triggered; } }
    }
}
