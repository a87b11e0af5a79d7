using System;
using Collections = System.Collections.Generic;

using UnityEngine;
using UnityEngine.Networking;

namespace SummonersLeague.UnitEffects {

/// <summary>
/// Pool of Drool: a pool on the lane that slows every unit inside it (within its spell's atkrng)
/// by its spell's MovespdScale, 0.3 being a 30% cut, for its lifetime. An explosion that reaches
/// it sets it on fire, and it burns out within burnTime.
/// </summary>
public class PoolofDrool : LaneSupport {

	[SerializeField]
	protected Single burnTime = 2.0f;

	private static Collections.List<PoolofDrool> pools = new Collections.List<PoolofDrool>();

	private Single range;
	private SpellData slow = new SpellData();
	private Boolean onFire = false;
	private Collections.Dictionary<Spell, SpellDataHandler.RemoveModifier> slowed = new Collections.Dictionary<Spell, SpellDataHandler.RemoveModifier>();

	public void Init(SpellData data) {
		this.range = data.atkrng;
		this.slow.MovespdScale = 1 - data.MovespdScale;
		ProfileManager.Instance.playerNet.effectFactory.CmdSpawnEffectOnPosition(Effects.Type.PoolOfDroolSpawnEffect, transform.position, this.range * 2);
	}

	private void OnEnable() {
		pools.Add(this);
	}

	private void OnDisable() {
		pools.Remove(this);
	}

	public static void LightOnFireTest(Vector3 position, Single range) {
		foreach (PoolofDrool pool in pools.ToArray()) {
			if (!pool.onFire && pool.Active && PlayerNetwork.InRange(pool.transform.position, position, range + pool.range)) {
				pool.onFire = true;
				pool.SetNewMaxLifeTime(pool.burnTime);
				ProfileManager.Instance.playerNet.effectFactory.CmdSpawnEffect(Effects.Type.FireEffect, pool.gameObject);
			}
		}
	}

	protected override void OnMinionEnter(Spell minion) {
		this.slowed[minion] = minion.sdHandler.AddModifier(this.slow);
	}

	protected override void OnMinionExit(Spell minion) {
		SpellDataHandler.RemoveModifier removeModifier;
		if (this.slowed.TryGetValue(minion, out removeModifier)) {
			this.slowed.Remove(minion);
			removeModifier(null);
		}
	}

	protected override Boolean InRange(Vector3 position) {
		return PlayerNetwork.InRange(transform.position, position, this.range);
	}

	protected override void OnLifeOver() {
		foreach (SpellDataHandler.RemoveModifier removeModifier in this.slowed.Values) {
			removeModifier(null);
		}
		this.slowed.Clear();
		NetworkServer.Destroy(gameObject);
	}
}
}
