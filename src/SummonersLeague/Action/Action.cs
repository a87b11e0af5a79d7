/*
 * Base class for a spell's behaviours. The constructor stamps the given Type into the action's
 * Data. Init binds the action to a spell and then activates it. While the action is Active, a
 * coroutine calls Act and then yields an ActionYielder. The yielder resumes after UpdateInterval
 * seconds, or at once after a subclass calls ActNow. Actions compare equal to a Type value through
 * data.type, and static helpers map lower-cased strings to Type and Parameter values and back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SummonersLeague.Utils;

namespace SummonersLeague.Action
{
	/// <summary>
	/// Compares Type enum values directly and uses the enum's integer value as the hash.
	/// </summary>
	public struct TypeEqualityComparer : IEqualityComparer<Type>
	{
		public bool Equals(Type x, Type y)
		{
			return (x == y);
		}

		public int GetHashCode(Type obj)
		{
			return (int)obj;
		}
	}

	public abstract class Action : IGroupedAction
	{
		protected Spell self;

		public Data _data;
		public Data data
		{
			get { return _data; }
			protected set { _data = value; }
		}

		private bool _active;
		public bool Active
		{
			get { return _active; }
			set { SetActive(value); }
		}

		private float _updateInterval;
		protected float UpdateInterval
		{
			get { return _updateInterval; }
			set 
			{ 
				_updateInterval = value;
				// Setting the interval also resets the yielder's timer, so the new wait counts
				// from this moment.
				actYielder.Time = _updateInterval;
			}
		}

		private ActionYielder actYielder;
		private CoroutineWrapper actRoutine;
		private bool actNow;

		public Action(Type type, Data data)
		{
			_data = data;
			_data.type = type;

			// _updateInterval is still its default of zero here, so the first wait uses a zero
			// interval until a subclass sets UpdateInterval.
			actYielder = new ActionYielder(_updateInterval);
			// The yielder asks ShouldActNow on every check, which is how ActNow cuts a wait short.
			actYielder.ActNowCallback += ShouldActNow;
		}

		public virtual void Init(ref Spell self)
		{
			this.self = self;
			// The wrapper must exist before Active is set below, because SetActive starts the
			// coroutine through it.
			actRoutine = new CoroutineWrapper(self);
			
			Active = true;

			// deactivate on death
			self.Health.DeathCallback += (GameObject healthGO) =>
			{
				// Deactivating stops the coroutine and calls OnDisable before Exit runs.
				Active = false;
				Exit();
			};
		}

		public virtual void Exit() {}

		public abstract bool Act();

		public virtual void OnSpellDataModified() { }
		protected virtual void OnEnable() { }
		protected virtual void OnDisable() { }

		public virtual void OnEntered() {}

		/// <summary>
		/// Only a real change of state does anything, so setting false on an action that is still
		/// inactive never touches actRoutine and is harmless before Init.
		/// </summary>
		public void SetActive(bool active)
		{
			if (_active != active)
			{
				_active = active;
				if (_active)
				{
					OnEnable();
					if (!actRoutine.Running)
					{
						actRoutine.Start(ActRoutine(), null, null);
					}
				}
				else
				{
					OnDisable();
					if (actRoutine.Running)
					{
						actRoutine.Stop();
					}
				}
			}
		}

		private IEnumerator ActRoutine()
		{
			while (Active)
			{
				// Act's return value is ignored here; the loop ends only when Active turns false
				// or the wrapper stops it.
				Act();
				yield return actYielder;
			}
		}

		protected void ActNow()
		{
			actNow = true;
		}

		/// <summary>
		/// Consumes the one-shot flag, so several ActNow calls before the next check give just one
		/// early resume.
		/// </summary>
		protected bool ShouldActNow()
		{
			if (actNow)
			{
				actNow = false;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Lets code test an action against a Type value directly, e.g. action == Type.MeleeAttack.
		/// </summary>
		public static bool operator == (Action action, Type actionType)
		{
			return (action.data.type == actionType);
		}
		public static bool operator != (Action action, Type actionType)
		{
			return (action.data.type != actionType);
		}

		public override bool Equals(object obj)
		{
			bool equal = false;
			if (obj.GetType() == typeof(Type))
			{
				equal = (this.data.type == (Type)obj);
			}
			else if (obj.GetType() == typeof(Action))
			{
				equal = (this.data.type == ((Action)obj).data.type);
			}
			else
			{
				equal = base.Equals(obj);
			}
			return equal;
		}
		/// <summary>
		/// The hash depends only on data.type, so two actions of the same type share a hash.
		/// </summary>
		public override int GetHashCode()
		{
			return data.type.GetHashCode();
		}

		/// <summary>
		/// Matching ignores case; any string without a case here, such as "group", gives Type.None.
		/// </summary>
		public static Type StringToType(String str)
		{
			Type type = Type.None;

			str = str.ToLower();

			switch (str)
			{
				case "healer":
					type = Type.Healer;
					break;
				case "leadership":
					type = Type.Leadership;
					break;
				case "meleeattack":
					type = Type.MeleeAttack;
					break;
				case "movement":
					type = Type.Movement;
					break;
				case "navmeshmovement":
					type = Type.NavMeshMovement;
					break;
				case "rangedattack":
					type = Type.RangedAttack;
					break;
				case "stationary":
					type = Type.Stationary;
					break;
				case "taunt":
					type = Type.Taunt;
					break;
			}

			return type;
		}

		/// <summary>
		/// Values without a case here, such as Group and Attack, give an empty string.
		/// </summary>
		public static String TypeToString(Type type)
		{
			String str = string.Empty;

			switch (type)
			{
				case Type.Healer:
					str = "Healer";
					break;
				case Type.Leadership:
					str = "Leadership";
					break;
				case Type.MeleeAttack:
					str = "MeleeAttack";
					break;
				case Type.Movement:
					str = "Movement";
					break;
				case Type.NavMeshMovement:
					str = "NavMeshMovement";
					break;
				case Type.RangedAttack:
					str = "RangedAttack";
					break;
				case Type.Stationary:
					str = "Stationary";
					break;
				case Type.Taunt:
					str = "Taunt";
					break;
				case Type.None:
					str = "None";
					break;
			}

			return str;
		}

		/// <summary>
		/// Keys are matched in lower case, and the key for TargetID is "target"; any other key
		/// gives Parameter.None.
		/// </summary>
		public static Parameter StringToParameter(String str)
		{
			Parameter parameter = Parameter.None;

			str = str.ToLower();

			switch (str)
			{
				case "target":
					parameter = Parameter.TargetID;
					break;

				case "range":
					parameter = Parameter.Range;
					break;

				case "damage":
					parameter = Parameter.Damage;
					break;

				case "projectile":
					parameter = Parameter.Projectile;
					break;

				case "armorpiercing":
					parameter = Parameter.ArmorPiercing;
					break;

				case "ignoreevasion":
					parameter = Parameter.IgnoreEvasion;
					break;
			}
			return parameter;
		}

		/// <summary>
		/// Parameter.None has no case and comes back as an empty string.
		/// </summary>
		public static String ParameterToString(Parameter parameter)
		{
			String str = String.Empty;

			switch (parameter)
			{
				case Parameter.Damage:
					str = "Damage";
					break;

				case Parameter.Range:
					str = "Range";
					break;

				case Parameter.TargetID:
					str = "TargetID";
					break;

				case Parameter.Projectile:
					str = "Projectile";
					break;

				case Parameter.ArmorPiercing:
					str = "ArmorPiercing";
					break;

				case Parameter.IgnoreEvasion:
					str = "IgnoreEvasion";
					break;
			}
			return str;
		}
	}
}
