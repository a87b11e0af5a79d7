/*
 * Toggles stealth: DoAbility sets Stealthed and half transparency, and UndoAbility clears the flag
 * and restores full opacity. Any other unit spawning re-applies stealth to this spell.
 */
namespace SummonersLeague.Ability
{
    public class StealthAbility : AbilityBase
    {
        public StealthAbility(Information information) : base(information) {}

        public override void DoAbility(Spell spell) {
            spell.effects.SetFlag(Spell.Effects.Stealthed);
            spell.Blinker.SetTransparency(0.5f);
        }

        public override void UndoAbility(Spell spell) {
            spell.effects.UnsetFlag(Spell.Effects.Stealthed);
            spell.Blinker.SetTransparency(1f);
        }

        public override void OnNewUnitSpawned(Spell unit, Spell spell) {
            DoAbility(spell);
        }
    }
}
