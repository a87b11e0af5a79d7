/*
 * Base class for abilities. Subclasses must supply DoAbility and OnNewUnitSpawned, while Init,
 * Exit, UndoAbility, OnEnable and OnDisable do nothing unless overridden. The constructor keeps
 * the Information so subclasses can read its parameters.
 */
using UnityEngine;

namespace SummonersLeague.Ability
{
    public abstract class AbilityBase : IAbility
    {
        protected Information _info;

        public abstract void DoAbility(Spell spell);

        public abstract void OnNewUnitSpawned(Spell unit, Spell spell);

        public AbilityBase(Information information) {
            _info = information;
        }

        public virtual void Init(Spell spell) {}

        public virtual void Exit() { }


        public virtual void UndoAbility(Spell spell) { }

        public virtual void OnEnable() { }

        public virtual void OnDisable() { }
    }
}
