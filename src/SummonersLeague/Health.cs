/*
 * Stores health as a network-synced list of boxes, where 0 is empty, 1 is plain health and higher
 * values are armor levels. It applies damage, healing, armor, kills and resizing to that list.
 * Each change raises events with the count of filled boxes and a copy of the list. DeathCheck
 * marks the object dead and fires the death event when no box is filled. Current health is cached
 * behind a dirty flag that code writing the list sets, and on clients the sync list's change
 * callback re-raises the same events.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using System.Collections.Generic;

namespace SummonersLeague 
{
    public class Health : NetworkBehaviour
    {
        //Delegates
        public delegate void OnDeath(GameObject health);
        public delegate void OnHealthUpdated(List<Int32> health);
        public delegate void OnCurHealthUpdated(Int32 health);
        public delegate void OnDamage(Int32 damage);
        public delegate void OnMaxHealthUpdated(Int32 maxHealth);

        public struct Damage
        {
            public enum Modifier
            {
                None = 0,
                IgnoreEvasion = 1 << 0,
                ArmorPiercing = 1 << 1
            }

            public Int32 damage;
            private FlagEnumContainer<Modifier> _modifiers;
            private Dictionary<Modifier, Single> _modifierData;

            public FlagEnumContainer<Modifier> modifiers
            {
                // The backing fields of a default struct are null, so the modifiers and data are
                // created on first read.
                get { return this._modifiers ?? (this._modifiers = new FlagEnumContainer<Modifier>()); }
                set { this._modifiers = value; }
            }

            public Dictionary<Modifier, Single> modifierData
            {
                get { return this._modifierData ?? (this._modifierData = new Dictionary<Modifier, Single>()); }
                set { this._modifierData = value; }
            }
        }

		protected SyncListInt health = new SyncListInt();

		public Int32 MaxHealth
		{
			get { return this.health.Count; }
			set { SetMaxHealth(value); }
		}

        public List<Int32> HealthList
        {
            get { return new List<Int32>(health); }
        }

		public Int32 CurHealth
		{
			get { return GetCurHealth(); }
		}

        public Single CurHealthPercentage
        {
            // A max health of zero divides by one, giving 0.
            get { return (Single)this.CurHealth / (this.MaxHealth == 0 ? 1 : this.MaxHealth); }
        }

		private DateTime timeOfDeath;
        /// <summary>
        /// Cached count of boxes above 0, recomputed by GetCurHealth only when curHealthDirty is
        /// set.
        /// </summary>
        private Int32 curHealth;
		private Boolean alive = true;
		private Boolean curHealthDirty = true;

		private OnDeath deathCallback;
		private OnDamage damageCallback;
		private OnHealthUpdated healthCallback;
		private OnCurHealthUpdated curHealthCallback;
		private OnMaxHealthUpdated maxHealthCallback;

		public event OnDeath DeathCallback {
			add { this.deathCallback += value; }
			remove { this.deathCallback -= value; }
		}

		public event OnDamage DamageCallback {
			add { this.damageCallback += value; }
			remove { this.damageCallback -= value; }
		}

		public event OnHealthUpdated HealthCallback {
			add { this.healthCallback += value; }
			remove { this.healthCallback -= value; }
		}

		public event OnCurHealthUpdated CurHealthCallback {
			add { this.curHealthCallback += value; }
			remove { this.curHealthCallback -= value; }
		}

		public event OnMaxHealthUpdated MaxHealthCallback {
			add { this.maxHealthCallback += value; }
			remove { this.maxHealthCallback -= value; }
		}

		public void DoDamage(Damage damage, Action<GameObject> onKill = null) {
			//Revive Card Ability causes damage to a dead player.
			if (!this.alive) return;

			// Zero damage returns before any event fires.
			if (damage.damage == 0) return;
			// The SpellData.all amount kills outright, before the evasion roll.
			if (damage.damage == SpellData.all) {
				Kill(onKill);
				return;
			}

            // Each modifier counts when its flag is set, so a mix of flags applies both.
            if (damage.modifiers != Damage.Modifier.IgnoreEvasion && this.EvasionCheck()) return;

            Boolean ap = damage.modifiers == Damage.Modifier.ArmorPiercing;

			if (damage.damage > 0) {
                // Each point takes one level off a box at the highest level, scanning left to
                // right and dropping to the next level after a full pass. Example: [2,1,1] with 2
                // damage turns box 0 into 1, finds no other 2, then drops to level 1 and empties
                // box 0, giving [0,1,1].
                Int32 healthLevel = this.GetHighestLevel();
                Int32 actuallyDamaged = 0;

				for (Int32 j = 0, i = 0; j < damage.damage; ) {
					if (i == this.health.Count) {
                        i = 0;
                        healthLevel--;
                    }

                    // Stops once no box above 0 is left, so surplus damage is lost and only
                    // actuallyDamaged points are reported.
                    if (healthLevel <= 0) break;

					for (; i < this.health.Count; i++) {
						if (!ap) {
							if (this.health[i] == healthLevel) {
								this.health[i] = healthLevel - 1;
								j++;
								actuallyDamaged++;
								break;
							}
						}
						else {
							// Armor piercing empties the first filled box whatever its level, one
							// box per point.
							if (this.health[i] > 0) {
								this.health[i] = 0;
								j++;
								actuallyDamaged++;
								break;
							}
						}
					}
				}

				if (damageCallback != null)
					damageCallback(actuallyDamaged);
			}
			else if (damage.damage < 0) {
				int heal = Math.Abs(damage.damage);
				// Healing refills empty boxes from the right end, one per point, and leaves armor
				// untouched.
				for (int i=this.health.Count-1;i >= 0;--i) {
					if (this.health[i] == 0) {
						this.health[i] = 1;
						if ((heal = heal - 1) <= 0) break;
                    }
				}
			}

			this.curHealthDirty = true;
			//No matter what case, something is always set
			//This saves us from having to check the callbacks in three different cases
			if (curHealthCallback != null) curHealthCallback(this.CurHealth);
			if (healthCallback != null) healthCallback(this.HealthList);
			DeathCheck(onKill);
		}

        public void AddArmor(Int32 armor, Int32 maxArmorLevel) {
            Int32 armorLevel = 2;
            // Armor first lifts level 1 boxes to 2, scanning from the right; after a full pass it
            // lifts 2 to 3, and so on up to maxArmorLevel. Example: [1,1,1] with 2 armor and a max
            // of 3 gives [1,2,2]. No dirty flag is set, since the number of filled boxes stays the
            // same.
            for (Int32 j = 0, i = this.health.Count-1; j < armor;) {
                if(i < 0) {
 					i = this.health.Count-1;
                    armorLevel++;
                }
                if (armorLevel > maxArmorLevel) break;
                else {
                    for(;i >= 0;--i) {
                        if (this.health[i] == 0)
                            continue;
                        else if(this.health[i] == armorLevel-1) {
                            this.health[i] = armorLevel;
                            j++;
                            break;
                        }
                    }
                }
            }

            if(curHealthCallback != null) curHealthCallback(this.CurHealth);
            if(healthCallback != null) healthCallback(this.HealthList);
        }

        public void Kill(Action<GameObject> onKill = null) {
            // A second kill returns here without raising events.
            if (IsDead()) return;
            SetAllHealthBoxes(0);
			if (curHealthCallback != null) curHealthCallback(this.CurHealth);
			if (healthCallback != null) healthCallback(this.HealthList);
			DeathCheck(onKill);
        }

		public Boolean IsDead() {
			return this.CurHealth <= 0;
		}

        public Boolean IsInjured() {
            return !(this.CurHealth == this.MaxHealth);
        }

		public void ResetHealth() {
            SetAllHealthBoxes(1);
		}

        protected void SetAllHealthBoxes(Int32 value) {
            for (Int32 i = 0; i < this.health.Count; i++) this.health[i] = value;
            this.curHealthDirty = true;
        }

		public void UnregDeathCallback(OnDeath function) {
			this.deathCallback -= function;
		}

		//Networking

		public override void OnStartClient()
		{
			base.OnStartClient();
			// Clients re-raise the health events whenever the server changes the synced list.
			this.health.Callback += HealthUpdatedOnNetwork;
		}


		protected void HealthUpdatedOnNetwork(SyncList<Int32>.Operation op, Int32 index) {
			this.curHealthDirty = true;
			if (healthCallback != null)
				healthCallback(HealthList);
			if (curHealthCallback != null)
				curHealthCallback(this.CurHealth);
		}

		public void SetMaxHealth(Int32 newMaxHealth) {
			if (newMaxHealth == this.health.Count) return;
			this.curHealthDirty = true;
            if (newMaxHealth < 0) newMaxHealth = 0;
            Int32 oldVal = this.health.Count;

            // Growing inserts empty boxes at the front and then passes a negative damage equal to
            // the growth. DoDamage turns that into healing of as many empty boxes, taken from the
            // right end; a dead object returns early there and is not healed.
            if (newMaxHealth > oldVal)
            {
				for (Int32 i = oldVal; i < newMaxHealth; i++) {
                    this.health.Insert(0, 0);
                }
                DoDamage(new Damage { damage = oldVal - newMaxHealth, modifiers = new FlagEnumContainer<Damage.Modifier>(Damage.Modifier.IgnoreEvasion)});
            }
			else
			{
				// Shrinking drops boxes from the right end.
				for (Int32 i = newMaxHealth; i < oldVal; i++) 
					this.health.RemoveAt(this.health.Count-1);
			}

            if (maxHealthCallback != null) maxHealthCallback(newMaxHealth);
            if (healthCallback != null) healthCallback(this.HealthList);
			if (curHealthCallback != null) curHealthCallback(this.CurHealth);
		}

		protected Int32 GetCurHealth()
		{
			if (this.curHealthDirty)
			{
				Int32 tempCurHealth = 0;
				foreach(Int32 healthBox in this.health) {
					tempCurHealth += healthBox > 0 ? 1 : 0;
				}
				this.curHealthDirty = false;
				this.curHealth = tempCurHealth;
			}

			return this.curHealth;
		}

		protected Boolean EvasionCheck()
		{
			Spell spell = GetComponent<Spell>();
			if (spell == null) return false;

            Single spellEvasion = spell.Data.evasion;
            if (spellEvasion <= 0.0f) return false;
            if (spellEvasion > 100) spellEvasion = 100;

			// Evasion is capped at 100, and since the roll is at least 1, an evasion of 1 or less
			// never succeeds.
			Single random = UnityEngine.Random.Range(1.0f, 100.0f);
			return random < spellEvasion;
		}

		protected void DeathCheck(Action<GameObject> onKill = null)
		{
			if(this.CurHealth <= 0)
			{
				this.alive = false;
                // Timestamp read by GetTimeSinceDeath.
                this.timeOfDeath = DateTime.UtcNow;
				if (onKill != null) onKill(this.gameObject);
				if (deathCallback != null) deathCallback(this.gameObject);
			}
		}

		protected Int32 GetHighestLevel() {
			Int32 highest = 0;
			foreach(Int32 healthBox in this.health) {
				if (highest < healthBox) highest = healthBox;
			}
			return highest;
		}

		public TimeSpan GetTimeSinceDeath() {
			// An object that is alive gets minus one second.
			var timeSpan = TimeSpan.FromSeconds(-1);

			if (IsDead())
				timeSpan = DateTime.UtcNow - this.timeOfDeath;

			return timeSpan;

		}
    }
}
