/*
 * Holds child actions keyed by integer rank and drives them from the group's own coroutine. On
 * each tick it walks them in ascending rank, calling OnEntered and then Act on each, and stops at
 * the first one whose Act returns true.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SummonersLeague.Action
{
	public class ActionGroup : Action, IEnumerable
	{
		protected int _groupID = -1;
		public int GroupID
		{
			get { return _groupID; }
			protected set { _groupID = value; }
		}

		protected SortedList<int, IGroupedAction> actions = new SortedList<int, IGroupedAction>();
		public int Count { get { return actions.Count; } }

		public ActionGroup(int ID) : base(Type.Group, new Data())
		{
			GroupID = ID;
		}

		public void AddAction(int rank, Action action)
		{
			// Children are kept inactive, so only the group's coroutine calls their Act.
			action.Active = false;
			if (!actions.Keys.Contains(rank))
			{
				actions.Add(rank, action);
			}
			else
			{
				// An existing rank is replaced, not duplicated.
				actions[rank] = action;
			}
		}

		public void RemoveAction(int rank)
		{
			actions.Remove(rank);
		}

		public override void Init(ref Spell self)
		{
			base.Init(ref self);
		}

		public override bool Act()
		{
			bool actEnd = false;
			for (int i = 0; i < actions.Count; i++)
			{
				actions.Values[i].OnEntered();

				if (actions.Values[i].Act())
				{
					actEnd = true;
					break;
				}
			}

			return actEnd;
		}

		public IEnumerator GetEnumerator()
		{
			return actions.GetEnumerator();
		}
	}
}
