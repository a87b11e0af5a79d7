/*
 * Applies status effects to a spell object: swelling, blinking rescale, flinch and freeze. Most of
 * these send a local call through a server Command into a ClientRpc so every client makes the same
 * change. Each timed effect kind has its own CoroutineWrapper, so the kinds never share a
 * coroutine handle. Flinch and freeze share the spell's effect flags. Whichever ends first checks
 * the other's flag, and Inactive, before it resumes animations and navigation, so the effect that
 * ends last decides when the spell moves again.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using SummonersLeague.Utils;

namespace SummonersLeague
{
	[RequireComponent(typeof(Spell))]//requires Spell.cs script
	public class SpellEffects : NetworkBehaviour
	{
		private Spell spell;
		//Coroutines
		private CoroutineWrapper freezeCoroutine;
		private CoroutineWrapper flinchCoroutine;
		private CoroutineWrapper swellCoroutine;
		private CoroutineWrapper mushroomScaleRoutine;

		/// <summary>
		/// Set on the first Scale call and reused after that, so repeated scaling multiplies the
		/// first range seen rather than compounding; with atkrng 4, scaling to 2 and then to 0.5
		/// gives 8 and then 2.
		/// </summary>
		private float? originalAtkRng;

		#region MonoBehaviour
		private void Awake()
		{
			General.GetComponent<Spell>(ref spell, gameObject);
			freezeCoroutine = new CoroutineWrapper(this);
			flinchCoroutine = new CoroutineWrapper(this);
			swellCoroutine = new CoroutineWrapper(this);
			mushroomScaleRoutine = new CoroutineWrapper(this);
		}
		#endregion

		#region Swell
		public void Swell(float growth)
		{
			CmdSwell(growth);
		}

		[Command]
		public void CmdSwell(float growth)
		{
			RpcSwell(growth);
		}

		[ClientRpc]
		protected void RpcSwell(float growth)
		{
			StartSwellRoutine(growth);
		}

		protected void StartSwellRoutine(float growth)
		{
			swellCoroutine.Start(SwellOnExplosion(spell, growth), null, null);
		}

		/// <summary>
		/// Grows the object toward localScale * growth and sinks it one local unit, over the length
		/// of the animator clip named "explode" (case-insensitive), or over 1 second if no clip has
		/// that name.
		/// </summary>
		private IEnumerator SwellOnExplosion(Spell spell, float growth)
		{
			//get duration from animation length
			float animationLength = 1f;
			
			foreach (AnimationClip clip in spell.Animator.runtimeAnimatorController.animationClips)
			{
				if (string.Compare(clip.name,"explode",true) == 0)
				{
					animationLength = clip.length;
					break;
				}
			}

			float t = 0f;
			// Speed is the inverse of the clip length, so t reaches 1 after about animationLength
			// seconds; a 0.5 s clip gives a speed of 2.
			float speed = 1f / animationLength;

			// Falls back to the spell's own object when it has no direct child named "scaling"
			// (case-insensitive).
			GameObject scaleObject = spell.gameObject;

			foreach (Transform child in spell.transform)
			{
				if (string.Compare(child.name, "scaling", true) == 0)
				{
					scaleObject = child.gameObject;
					break;
				}
			}

			Vector3 targetScale = scaleObject.transform.localScale * growth;
			Vector3 originalScale = scaleObject.transform.localScale;

			Vector3 originalPos = scaleObject.transform.localPosition;
			Vector3 targetPos = scaleObject.transform.localPosition + Vector3.down;


			while (true)
			{
				t += Time.deltaTime * speed;

				scaleObject.transform.localScale = Vector3.Lerp(originalScale, targetScale, t);
				scaleObject.transform.localPosition = Vector3.Lerp(originalPos, targetPos, t);
				

				// Vector3.Lerp clamps t to 1, so the frame where t overshoots still lands exactly
				// on the target scale and position before the loop exits.
				if (t > 1f)
				{
					break;
				}

				yield return null;
			}
		}
		#endregion

		#region MushroomScale
		public void MushroomScale(float oldScale, float newScale, float duration, int blinks)
		{
			mushroomScaleRoutine.Start(MushroomScaleRoutine(oldScale, newScale, duration, blinks), null, null); //start blink routine
		}

		/// <summary>
		/// Switches between new and old scale every timeUnit and counts a unit only after a
		/// new-scale phase; with duration 3 and blinks 3, timeUnit is 1 and the phases run new,
		/// old, new, old, new for 5 seconds. With blinks 0 the loop is skipped and only the final
		/// scale is applied.
		/// </summary>
		private IEnumerator MushroomScaleRoutine(float oldScale, float newScale, float duration, int blinks)
		{
			float timeUnit = duration / blinks;
			int newUnits = 1;
			bool old = false;

			while (newUnits <= blinks)
			{
				if (old)
				{
					ScaleSpell(oldScale);
				}
				else
				{
					ScaleSpell(newScale);
				}
				
				yield return Yielder.WaitForSeconds(timeUnit);

				if (!old)
				{
					newUnits++;
				}
				
				old = !old;
			}
		
			// Makes the sequence always end on newScale, including when it is skipped.
			ScaleSpell(newScale);
		}
		#endregion

		#region Scale
		public void ScaleSpell(float scale)
		{
			CmdScaleSpell(scale);
		}

		[Command]
		protected void CmdScaleSpell(float scale)
		{
			RpcScaleSpell(scale);
		}

		[ClientRpc]
		protected void RpcScaleSpell(float scale)
		{
			Scale(scale);
		}

		/// <summary>
		/// Runs on each client through RpcScaleSpell and sets both the attack range in the spell
		/// data handler and the uniform transform scale from the same factor.
		/// </summary>
		protected void Scale(float scale)
		{
			SpellData sd = spell.sdHandler.GetOriginalSpellData();

			if (!originalAtkRng.HasValue)
				originalAtkRng = sd.atkrng;

			sd.atkrng = (originalAtkRng.HasValue ? originalAtkRng.Value : 0f) * scale;
			spell.sdHandler.SData = sd;
			transform.localScale = Vector3.one * scale;
		}
		#endregion

		#region Flinch
		public void Flinch(float time = 1f, bool freezeAnimation = false)
		{
			flinchCoroutine.Start(FlinchRoutine(time, freezeAnimation), null, null);
		}
		
		/// <summary>
		/// Flinches for a fixed time; a spell that dies during the wait is not restored, because
		/// StopFlinch does nothing for dead spells.
		/// </summary>
		private IEnumerator FlinchRoutine(float time, bool freezeAnimation)
		{
			StartFlinch(freezeAnimation);
			yield return Yielder.WaitForSeconds(time);
			StopFlinch(freezeAnimation);
		}

		public void StartFlinch(bool freezeAnimation)
		{
			spell.effects.SetFlag(Spell.Effects.Flinched);
			spell.StopNavMeshComponents();

			if (freezeAnimation)
			{
				spell.PauseAnimations(true);
			}
			else
			{
				//hack stop animations in order to prevent infinite loop
				spell.Animator.SetFloat(Hashes.Speed, 0f);
				spell.NetworkAnimator.SetTrigger(Hashes.StopAttack);
				// BlockAnimations is set only on this branch, but StopFlinch clears it either way.
				spell.effects.SetFlag(Spell.Effects.BlockAnimations);
			}
			spell.EnableActions(false);
		}

		/// <summary>
		/// The freezeAnimation argument is not read here; both flags are cleared whichever way the
		/// flinch started.
		/// </summary>
		public void StopFlinch(bool freezeAnimation)
		{
			if (!spell.Health.IsDead())
			{

				spell.effects.UnsetFlag(Spell.Effects.BlockAnimations);
				spell.effects.UnsetFlag(Spell.Effects.Flinched);
				// Resumes movement only when no freeze or Inactive flag is set, so a freeze that
				// overlaps the flinch keeps the spell stopped until RpcUnfreezeSpell runs.
				if (!spell.effects.IsFlagSet(Spell.Effects.Frozen) && !spell.effects.IsFlagSet(Spell.Effects.Inactive))
				{
					spell.EnableActions(true);
					spell.PauseAnimations(false);
					spell.ResumeNavMeshComponents();
				}
				spell.Animator.ResetTrigger(Hashes.StopAttack);
				
			}
		}
		#endregion

		#region Freeze
		/// <summary>
		/// Freeze and Unfreeze call their ClientRpcs directly and set no effect flags, unlike
		/// FreezeSpell and UnfreezeSpell.
		/// </summary>
		public void Freeze()
		{
			RpcFreeze();
		}

		[ClientRpc]
		private void RpcFreeze()
		{
			spell.StopNavMeshComponents();
			spell.PauseAnimations(true);
			spell.EnableActions(false, true);
		}

		public void Unfreeze()
		{
			RpcUnfreeze();
		}

		[ClientRpc]
		private void RpcUnfreeze()
		{
			spell.EnableActions(true,true);
			spell.PauseAnimations(false);
			spell.ResumeNavMeshComponents();
		}

		/// <summary>
		/// Gives the wrapper a delegate that re-enables actions alongside the timed freeze routine.
		/// </summary>
		public void StartFreezeSpellRoutine(float freezeTime)
		{
			freezeCoroutine.Start(
				FreezeSpellRoutine(freezeTime),
				null,
				delegate ()
				{
					spell.EnableActions(true);
				});
		}

		public void StopFreezeSpellRoutine()
		{
			freezeCoroutine.Stop();
		}

		private IEnumerator FreezeSpellRoutine(float freezeTime)
		{
			FreezeSpell();
			yield return Yielder.WaitForSeconds(freezeTime);
			UnfreezeSpell();
		}

		public void FreezeSpell()
		{
			CmdFreezeSpell();
		}

		public void UnfreezeSpell()
		{
			CmdUnfreezeSpell();
		}

		[Command]
		public void CmdFreezeSpell()
		{
			RpcFreezeSpell();
		}

		[Command]
		public void CmdUnfreezeSpell()
		{
			RpcUnfreezeSpell();
		}
                        
		[ClientRpc]
		public void RpcFreezeSpell()
		{
			spell.effects.SetFlag(Spell.Effects.Frozen);
			spell.StopNavMeshComponents();
			spell.PauseAnimations(true);

			// Blinker is optional; colour components above 1 brighten the tint.
			if (spell.Blinker != null)
			{
				spell.Blinker.SetModifierColor(new Color(3f, 3f, 5f));
			}

			spell.EnableActions(false);
		}

		[ClientRpc]
		public void RpcUnfreezeSpell()
		{
			// A dead spell keeps its Frozen flag and tint.
			if (spell.Health.IsDead())
				return;
			
			spell.effects.UnsetFlag(Spell.Effects.Frozen);

			// Mirrors the check in StopFlinch: animations and navigation resume only when the
			// spell is neither flinched nor inactive.
			if (!spell.effects.IsFlagSet(Spell.Effects.Flinched) && !spell.effects.IsFlagSet(Spell.Effects.Inactive))
			{
				spell.PauseAnimations(false);
				spell.ResumeNavMeshComponents();
			}
			
			if (spell.Blinker != null)
			{
				spell.Blinker.ResetModifier();
			}
			
			spell.EnableActions(true);
		}
		#endregion
	}
}
