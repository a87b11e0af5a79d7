/*
 * Base for a lane object that, while active, polls all units and summoners every half second and
 * tells subclasses when one enters or leaves its range. It ends after its lifetime. Start launches
 * both coroutines, and LifeTimer clears the active flag and calls OnLifeOver, which ends the
 * polling loop at its next check. trackedSpells holds the units currently in range, so each enter
 * and exit fires once per crossing.
 */
using System;
using System.Collections;
using Collections = System.Collections.Generic;

using UnityEngine;
using UnityEngine.Networking;

using Yielder = SummonersLeague.Utils.Yielder;

namespace SummonersLeague {

public abstract class LaneSupport : NetworkBehaviour {

	protected Single checkCollisionTime = 0.5f;

	protected Single lifeTime = 10.0f;

	private Collections.List<Spell> trackedSpells = new Collections.List<Spell>();

	private Single timeStarted=0.0f;
	private Boolean active = true;

	private CoroutineWrapper checkCollisionRoutine;
	private CoroutineWrapper lifeTimeRoutine;

	protected Boolean Active {
		get { return this.active; }
		private set { this.active = value; }
	}

	private void Start() {
		StartCoroutines();
	}

	protected void StartCoroutines()
	{
		// Wrappers are created only once, so a later call from a subclass reuses them.
		if (this.checkCollisionRoutine == null)
			this.checkCollisionRoutine = new CoroutineWrapper(this);
		if (this.lifeTimeRoutine == null)
			this.lifeTimeRoutine = new CoroutineWrapper(this);

		this.checkCollisionRoutine.Start(this.CheckCollisionTimer(this.checkCollisionTime));
		this.lifeTimeRoutine.Start(this.LifeTimer(this.lifeTime));
	}

	private IEnumerator CheckCollisionTimer(Single time) {
        // The active flag is checked after each wait, so once the lifetime ends no further check
        // runs.
        while (this.active) {
			CheckForCollision();
			yield return Yielder.WaitForSeconds(time);
        }
	}

    private IEnumerator LifeTimer(Single lifeTime) {
        // Recorded so SetNewMaxLifeTime can work out how much lifetime is left.
        timeStarted = Time.timeSinceLevelLoad;
        yield return Yielder.WaitForSeconds(lifeTime);
        this.active = false;
        OnLifeOver();
    }

    /// <summary>
    /// Restarts the timer with whichever is shorter: the remaining lifetime or the new value, which
    /// then counts as the lifetime from the restart. The lifetime can therefore only be shortened.
    /// </summary>
    protected void SetNewMaxLifeTime(Single newLifeTimeLeft) {
        // Example: with a lifetime of 10 and 4 seconds gone, a new value of 3 gives min(6, 3) = 3,
        // and the timer restarts for 3 seconds.
        Single timeSinceStart = Time.timeSinceLevelLoad-timeStarted;
        Single bestTime = Mathf.Min(this.lifeTime-timeSinceStart,newLifeTimeLeft);
        this.lifeTime = bestTime;
        this.lifeTimeRoutine.Start(LifeTimer(bestTime));
    }

    protected abstract void OnMinionEnter(Spell minion);
	protected abstract void OnMinionExit(Spell minion);

	/// <summary>
	/// Check if the given position is within range of the defence tower
	/// </summary>
	/// <param name="position">The position to check</param>
	/// <returns>True if the position is in range</returns>
	protected abstract Boolean InRange(Vector3 position);

    private void CheckForCollision()
    {
		CheckForCollision(UnitManager.GetAllUnits());
		CheckForCollision(UnitManager.GetAllSummoners());
    }

    private void CheckForCollision(Collections.List<Spell> units)
    {
        for (Int32 i=0;i<units.Count;++i)
        {
            if (InRange(units[i].transform.position))
            {
                // A unit already tracked is not reported again while it stays in range.
                if (!this.trackedSpells.Contains(units[i]))
                {
                    this.trackedSpells.Add(units[i]);
                    OnMinionEnter(units[i]);
                }
            }
            else if (this.trackedSpells.Contains(units[i])) 
            {       
                this.trackedSpells.Remove(units[i]);
                OnMinionExit(units[i]);
            }
        }
    }

    protected abstract void OnLifeOver();
}
}
