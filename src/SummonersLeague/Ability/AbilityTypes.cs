/*
 * Declares the ability kinds, the events that can trigger an ability, and the IAbility contract:
 * Init with its spell, Do and Undo on a spell, the new-unit notice, enable and disable, and Exit.
 */
namespace SummonersLeague.Ability
{
    public enum Type
    {
        None,
        Boost,
        Explode,
        Leadership,
        Stealth,
        Taunt,
        Unroot,
    }

    public enum TriggerType
    {
        OnNewUnit,
        OnSpawn,
        OnDeath,
        OnTrigger,
        OnDamage,
        OnKill,
        OnHit,
    }

    public interface IAbility
    {
        void DoAbility(Spell spell);
        void UndoAbility(Spell spell);
        void OnNewUnitSpawned(Spell unit, Spell spell);
        void Init(Spell spell);
        void OnEnable();
        void OnDisable();
        void Exit();
    }
}
