/*
 * Keeps a caster's target, spell data and team for one support cast and reacts to the caster's
 * animation events. A "Support" damage event spawns the support projectile, and an effect event
 * spawns the named effect on the summoner. Each handler unsubscribes itself when it fires.
 */
namespace SummonersLeague
{
	public class SupportProjectileHandler
	{
		#region variables
		private CreatureFactory creatureFactory;
		private Spell caster;
		private Spell targetSpell;
		private SpellData spellData;
		private uint team;
		private bool fromCamera;
		#endregion

		#region SupportProjectileHandler Methods
		public SupportProjectileHandler(CreatureFactory cf, Spell caster, Spell targetSpell, SpellData spellData, uint team, bool fromCamera)
		{
			creatureFactory = cf;
			this.caster = caster;
			this.targetSpell = targetSpell;
			this.spellData = spellData;
			this.team = team;
			this.fromCamera = fromCamera;
		}

		public void SpawnProjectile(string animationName)
		{

			// The comparison ignores case; other event names leave the handler subscribed so it
			// keeps waiting for "Support".
			if (string.Compare(animationName, "Support", true) == 0) //match animation event string
			{
				caster.GetComponent<AnimationEventHandler>().DamageCallback -= SpawnProjectile; //unhook callback
				creatureFactory.ProjectileSupport(targetSpell, spellData, team, fromCamera); //spawn support projectile
			}

		}

		public void SpawnEffect(string effectName)
		{

			// Unhooks on the first effect event whatever its name, so an unrecognised name spawns
			// nothing and no later event is handled.
			caster.AnimationEventHandler.EffectCallback -= SpawnEffect; //unhook callback

			Effects.Type type; //found the matching Effects.Type
			if (Effects.TryGetTypeFromString(out type, effectName))
			{
				creatureFactory.effectFactory.CallCmdSpawnEffectOnSummoner(type, team); //spawn effect
			}

		}
		#endregion
	}
}
