/*
 * Yield instruction that holds a coroutine until its timer interval elapses or the ActNowCallback
 * returns true.
 */
using System;
using UnityEngine;

namespace SummonersLeague.Action
{
	public class ActionYielder : CustomYieldInstruction
	{
		private Timer timer;

		public delegate bool ActNow();
		public event ActNow ActNowCallback;

		public float Time
		{
			get { return timer.Interval; }
			set 
			{ 
				timer.Interval = value; 
				timer.ResetTimer();
			}
		}

		public ActionYielder(float time)
		{
			timer = new Timer(time);
		}

		public ActionYielder(float time, ActNow actNowCallback)
		{
			timer = new Timer(time);
			ActNowCallback += actNowCallback;
		}

		public override bool keepWaiting
		{
			get 
			{
				// An early resume takes priority over the timer and restarts it, so the next wait
				// is a full interval.
				if (ActNowCallback != null && ActNowCallback())
				{
					timer.ResetTimer();
					return false;
				}
				return !timer.UpdateAndCheckTimer(true);
			}
		}
	}
}
