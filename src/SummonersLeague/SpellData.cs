/*
 * SpellData is a value-type bundle of a spell's or summoned unit's stats, with optional
 * collections (cast zones, actions, abilities, valid targets) that are created the first time they
 * are read. The + and - operators combine two records field by field, so one record can be applied
 * to another and later taken back off. The == and != operators test a record against an action,
 * target kind, ability, id or name rather than against another record. Clone builds fresh
 * collections, so edits to the copy's entries don't reach the source, and ToString prints only the
 * fields that hold a value.
 */
using System.Collections.Generic;
using System.Linq;
using SummonersLeague.Utils;
using UnityEngine;

namespace SummonersLeague
{
    public struct SpellData
    {
        public int id;
        public bool isCastable;
        public bool isMinion;
        public bool isFlying;
        public string name;
        public int cost;
        public int dmg;
        public float atkspd;
        public int hp;
        public float movespd;
        public float atkrng;
        public int def;
        public float evasion;
        public float castrng;
        public int group;
        public const int all = -123456789;
        public Projectiles.Type projectile;
        /// <summary>
        /// Static and not const, so one shared value can be changed at run time for every record.
        /// </summary>
        public static float tauntrng = 4;

        /// <summary>
        /// Null means never set, so a default struct reads as size 1 instead of 0.
        /// </summary>
        private float? _size;
        public float Size
        {
            // Reading does not store the 1; _size stays null until the setter is used.
            get { return _size ?? 1; }
            set { _size = value; }
        }

        /// <summary>
        /// Null reads as 1, the neutral factor for the multiply in + and the divide in -.
        /// </summary>
        private float? _movespdScale;
        public float MovespdScale
        {
            get { return _movespdScale ?? 1; }
            set { _movespdScale = value; }
        }

        /// <summary>
        /// Created on first read and stored in this instance. Because SpellData is a struct, a copy
        /// taken before that first read does not share the new container, while copies taken after
        /// it share the same object.
        /// </summary>
        private FlagEnumContainer<ZoneManager.Zone> _castZones;
        public FlagEnumContainer<ZoneManager.Zone> CastZones
        {
            get { return _castZones ?? (_castZones = new FlagEnumContainer<ZoneManager.Zone>()); }
            set { _castZones = value; }
        }

        /// <summary>
        /// Built with Action.TypeEqualityComparer so keys are matched by that comparer's rules. The
        /// == operators for actions read this field directly so a comparison never creates the
        /// dictionary.
        /// </summary>
        private Dictionary<Action.Type, Action.Data> _actions;
        public Dictionary<Action.Type, Action.Data> Actions
        {
            get { return _actions ?? (_actions = new Dictionary<Action.Type, Action.Data>(new Action.TypeEqualityComparer())); }
            set { _actions = value; }
        }

        private Dictionary<Ability.Type, Ability.Information> _abilities;
        public Dictionary<Ability.Type, Ability.Information> Abilities
        {
            get { return _abilities ?? (_abilities = new Dictionary<Ability.Type, Ability.Information>(new Ability.TypeEqualityComparer())); }
            set { _abilities = value; }
        }

        /// <summary>
        /// Keyed by an int. The + and - operators that take a ValidTarget use only key 0.
        /// </summary>
        private Dictionary<int, FlagEnumContainer<ValidTarget>> _validTargets;
        public Dictionary<int, FlagEnumContainer<ValidTarget>> ValidTargets
        {
            get { return _validTargets ?? (_validTargets = new Dictionary<int, FlagEnumContainer<ValidTarget>>()); }
            set { _validTargets = value; }
        }

        /// <summary>
        /// Stacks a modifier onto a base record: identity and flags come from first, numbers are
        /// summed and the move-speed scale is multiplied. Two default records give Size 1 + 1 = 2
        /// and MovespdScale 1 * 1 = 1. In the dictionaries, an entry in second replaces first's
        /// entry with the same key.
        /// </summary>
        public static SpellData operator +(SpellData first, SpellData second)
        {
            SpellData result = new SpellData();
            result.id = first.id;
            result.isCastable = first.isCastable;
            result.isMinion = first.isMinion;
            result.isFlying = first.isFlying;
            // The first record's projectile wins unless it is None.
            result.projectile = first.projectile != Projectiles.Type.None ? first.projectile : second.projectile;
            result.name = StringAdd(first.name, second.name);
            result.cost = first.cost + second.cost;
            result.Size = first.Size + second.Size;
            result.dmg = first.dmg + second.dmg;
            result.atkspd = first.atkspd + second.atkspd;
            result.hp = first.hp + second.hp;
            result.movespd = first.movespd + second.movespd;
            result.atkrng = first.atkrng + second.atkrng;
            result.def = first.def + second.def;
            result.evasion = first.evasion + second.evasion;
            result.castrng = first.castrng + second.castrng;
            result.MovespdScale = first.MovespdScale * second.MovespdScale;
            result.CastZones = first.CastZones + second.CastZones;
            // result._actions is still null on a new struct, so the helper starts from a copy of
            // first's entries instead of appending to an existing dictionary.
            AddOrSubtractDictionaries(first.Actions, second.Actions, ref result._actions);
            AddOrSubtractDictionaries(first.Abilities, second.Abilities, ref result._abilities);
            AddOrSubtractDictionaries(first.ValidTargets, second.ValidTargets, ref result._validTargets);
            return result;
        }

        /// <summary>
        /// Undoes +: numbers are subtracted and the scale divided, so (a + b) - b gives back a's
        /// numbers and scale as long as b's scale is not 0. Dictionary entries of first whose keys
        /// appear in second are dropped, whatever their values.
        /// </summary>
        public static SpellData operator -(SpellData first, SpellData second)
        {
            SpellData result = new SpellData();
            result.id = first.id;
            result.isCastable = first.isCastable;
            result.isMinion = first.isMinion;
            result.isFlying = first.isFlying;
            // The projectile is cleared only when both records name the same one; otherwise
            // first's is kept, even when second has another.
            result.projectile = first.projectile == second.projectile ? Projectiles.Type.None : first.projectile;
            result.name = StringRemove(first.name, second.name);
            result.cost = first.cost - second.cost;
            result.Size = first.Size - second.Size;
            result.dmg = first.dmg - second.dmg;
            result.atkspd = first.atkspd - second.atkspd;
            result.hp = first.hp - second.hp;
            result.movespd = first.movespd - second.movespd;
            result.atkrng = first.atkrng - second.atkrng;
            result.def = first.def - second.def;
            result.evasion = first.evasion - second.evasion;
            result.castrng = first.castrng - second.castrng;
            result.CastZones = first.CastZones - second.CastZones;
            // A zero divisor is treated as 1: 1.5 / 0.5 gives 3, while 2 / 0 gives 2.
            result.MovespdScale = first.MovespdScale / (second.MovespdScale != 0 ? second.MovespdScale : 1);
            AddOrSubtractDictionaries(first.Actions, second.Actions, ref result._actions, false);
            AddOrSubtractDictionaries(first.Abilities, second.Abilities, ref result._abilities, false);
            AddOrSubtractDictionaries(first.ValidTargets, second.ValidTargets, ref result._validTargets, false);
            return result;
        }

        /// <summary>
        /// Picks one name, never joining them: first wins unless it is empty or null. ("Fire",
        /// "Ice") gives "Fire", ("", "Ice") gives "Ice", ("", null) gives "", and (null, null)
        /// gives "".
        /// </summary>
        private static string StringAdd(string first, string second)
        {
            string result = string.Empty;

            if (first != null && second != null)
            {
                if (first == string.Empty)
                {
                    result = second;
                }
                else
                {
                    result = first;
                }
            }
            else if (first != null && second == null)
            {
                result = first;
            }
            else if (first == null && second != null)
            {
                result = second;
            }
            else
            {
                result = string.Empty;
            }

            return result;
        }

        /// <summary>
        /// Clears the name only when both are equal and not empty. ("Fire", "Fire") gives "",
        /// ("Fire", "Ice") keeps "Fire", and ("", "") keeps "". A null first always gives "".
        /// </summary>
        private static string StringRemove(string first, string second)
        {
            string result = string.Empty;

            if (first != null && second != null)
            {
                if (second != string.Empty && first == second)
                {
                    result = string.Empty;
                }
                else
                {
                    result = first;
                }
            }
            else if (first != null && second == null)
            {
                result = first;
            }
            else if (first == null && second != null)
            {
                result = string.Empty;
            }
            else
            {
                result = string.Empty;
            }

            return result;
        }

        /// <summary>
        /// True when the record has an entry for this action. A record whose actions were never
        /// created counts as not having it.
        /// </summary>
        public static bool operator ==(SpellData spellData, Action.Type action)
        {
            return spellData._actions != null && spellData._actions.ContainsKey(action);
        }

        public static bool operator !=(SpellData spellData, Action.Type action)
        {
            return !(spellData == action);
        }

        /// <summary>
        /// Looks through every key's container and stops at the first one that compares equal to
        /// validTarget under FlagEnumContainer's own == operator. With no containers the answer is
        /// false.
        /// </summary>
        public static bool operator ==(SpellData spellData, ValidTarget validTarget)
        {
            bool result = false;

            foreach (FlagEnumContainer<ValidTarget> item in spellData.ValidTargets.Values)
            {
                if (item == validTarget)
                {
                    result = true;
                    break;
                }
            }

            return result;
        }

        public static bool operator !=(SpellData spellData, ValidTarget validTarget)
        {
            return !(spellData == validTarget);
        }

        /// <summary>
        /// Works on a clone, so the original's containers are not changed. Key 0 must already
        /// exist, because the dictionary indexer throws KeyNotFoundException for a missing key.
        /// </summary>
        public static SpellData operator +(SpellData spellData, ValidTarget validTarget)
        {
            SpellData result = spellData.Clone();
            result.ValidTargets[0].SetFlag(validTarget);
            return result;
        }

        /// <summary>
        /// Same as +, but clears the flag on the clone's key-0 container; key 0 must exist here
        /// too.
        /// </summary>
        public static SpellData operator -(SpellData spellData, ValidTarget validTarget)
        {
            SpellData result = spellData.Clone();
            result.ValidTargets[0].UnsetFlag(validTarget);
            return result;
        }

        public static bool operator ==(SpellData spellData, Ability.Type ability)
        {
            return spellData._abilities != null && spellData._abilities.ContainsKey(ability);
        }

        public static bool operator !=(SpellData spellData, Ability.Type ability)
        {
            return !(spellData == ability);
        }

        /// <summary>
        /// Compares the stored int with the enum's numeric value.
        /// </summary>
        public static bool operator ==(SpellData spellData, SpellUtil.ID id)
        {
            return spellData.id == (int)id;
        }

        public static bool operator !=(SpellData spellData, SpellUtil.ID id)
        {
            return !(spellData == id);
        }

        /// <summary>
        /// Case-insensitive, so "fireball" matches "FireBall". Two null names also count as equal.
        /// </summary>
        public static bool operator ==(SpellData spellData, string name)
        {
            return string.Compare(spellData.name, name, true) == 0;
        }

        public static bool operator !=(SpellData spellData, string name)
        {
            return !(spellData == name);
        }

        /// <summary>
        /// Uses the runtime type of obj to pick one of the typed == operators above. Any other type
        /// falls back to the struct's default field-by-field comparison.
        /// </summary>
        public override bool Equals(object obj)
        {
            bool result = false;

            if (obj.GetType() == typeof(Action.Type))
            {
                result = this == (Action.Type)obj;
            }
            else if (obj.GetType() == typeof(ValidTarget))
            {
                result = this == (ValidTarget)obj;
            }
            else if (obj.GetType() == typeof(Ability.Type))
            {
                result = this == (Ability.Type)obj;
            }
            else if (obj.GetType() == typeof(SummonersLeague.Utils.SpellUtil.ID))
            {
                result = this == (SummonersLeague.Utils.SpellUtil.ID)obj;
            }
            else if (obj.GetType() == typeof(string))
            {
                result = this == (string)obj;
            }
            else
            {
                result = base.Equals(obj);
            }

            return result;
        }

        /// <summary>
        /// Left as the struct's default hash, which does not follow the typed equality used in
        /// Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Prints a '#' banner with the name, then only the fields that are not zero. Size and
        /// MovespdScale default to 1, so they appear even on a default record. group is printed
        /// only when it is not 1.
        /// </summary>
        public override string ToString()
        {
            string result = string.Empty;

            result += General.PadWithCharacter(" " + name + " ", '#', 30) + "\n";
            result += "\n";

            result += "ID: " + id + "\n";
            result += "Castable: " + isCastable + "\n";
            result += "Minion: " + isMinion + "\n";
            result += "Flying: " + isFlying + "\n";

            if (Size != 0)
            {
                result += "Size: " + Size + "\n";
            }

            if (cost != 0)
            {
                result += "Cost: " + cost + "\n";
            }

            if (dmg != 0)
            {
                result += "Damage " + dmg + "\n";
            }

            if (atkspd != 0)
            {
                result += "Attack Speed: " + atkspd + "\n";
            }

            if (atkrng != 0)
            {
                result += "Attack Range: " + atkrng + "\n";
            }

            if (hp != 0)
            {
                result += "Health: " + hp + "\n";
            }

            if (def != 0)
            {
                result += "Defence: " + def + "\n";
            }

            if (evasion != 0)
            {
                result += "Evasion: " + evasion + "\n";
            }

            if (movespd != 0)
            {
                result += "Movement Speed: " + movespd + "\n";
            }

            if (MovespdScale != 0)
            {
                result += "Movement Speed Scale: " + MovespdScale + "\n";
            }

            if (castrng != 0)
            {
                result += "Cast Range: " + castrng + "\n";
            }

            if (group != 1)
            {
                result += "Group: " + group + "\n";
            }

            if (projectile != Projectiles.Type.None)
            {
                result += "Projectile: " + projectile + "\n";
            }

            // Reading Actions, Abilities, CastZones and ValidTargets here creates any empty
            // collection in this instance as a side effect.
            if (Actions.Count > 0)
            {
                result += General.PadWithCharacter(" Actions ", '-', 30) + "\n";

                foreach (KeyValuePair<Action.Type, Action.Data> kvp in Actions)
                {
                    // Actions are listed by their values' text, while the abilities below are
                    // listed by key only.
                    result += kvp.Value + "\n";
                }
            }

            if (Abilities.Count > 0)
            {
                result += General.PadWithCharacter(" Abilities ", '-', 30) + "\n";

                foreach (KeyValuePair<Ability.Type, Ability.Information> kvp in Abilities)
                {
                    result += kvp.Key + "\n";
                }
            }

            if (CastZones.IsAnyFlagsSet())
            {
                result += General.PadWithCharacter(" CastZones ", '-', 30) + "\n";

                foreach (ZoneManager.Zone zone in CastZones)
                {
                    result += zone + "\n";
                }
            }

            if (ValidTargets.Count > 0)
            {
                result += General.PadWithCharacter(" Valid Targets ", '-', 30) + "\n";

                foreach (KeyValuePair<int, FlagEnumContainer<ValidTarget>> kvp in ValidTargets)
                {
                    // Keys whose container has no flags set are skipped entirely.
                    if (kvp.Value.IsAnyFlagsSet())
                    {
                        result += "ID " + kvp.Key + ": ";

                        foreach (ValidTarget validTarget in kvp.Value)
                        {
                            // Every flag, including the last, is followed by " | ".
                            result += validTarget + " | ";
                        }

                        result += "\n";
                    }
                }
            }

            result += "\n";
            result += General.PadWithCharacter(string.Empty, '#', 30) + "\n";

            return result;
        }

        /// <summary>
        /// Fills result from first when result is null; otherwise appends all of first to the
        /// existing result. Then, when adding, it appends only the items of second that are not
        /// already there, and when subtracting it removes one occurrence of each. [a, b] with [b,
        /// c] gives [a, b, c] when adding and [a] when subtracting. Duplicates already in first are
        /// kept.
        /// </summary>
        private static void AddOrSubtractLists<T>(List<T> first, List<T> second, ref List<T> result, bool addLists = true)
        {
            if (result == null)
            {
                if (first != null)
                {
                    result = new List<T>(first);
                }
                else
                {
                    result = new List<T>();
                }
            }
            else
            {
                result.AddRange(first);
            }

            if (second != null)
            {
                for (int i = 0; i < second.Count; i++)
                {
                    if (addLists == true)
                    {
                        if (!result.Contains(second[i]))
                        {
                            result.Add(second[i]);
                        }
                    }
                    else
                    {
                        result.Remove(second[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern for dictionaries. When adding, second's value replaces first's on a shared
        /// key; when subtracting, every key in second is removed whatever its value. {A:1, B:2}
        /// with {B:5, C:3} gives {A:1, B:5, C:3} when adding and {A:1} when subtracting.
        /// </summary>
        private static void AddOrSubtractDictionaries<TKey, TValue>(Dictionary<TKey, TValue> first, Dictionary<TKey, TValue> second, ref Dictionary<TKey, TValue> result, bool addDictionaries = true)
        {
            if (result == null)
            {
                if (first != null)
                {
                    result = new Dictionary<TKey, TValue>(first);
               }
                else
                {
                    result = new Dictionary<TKey, TValue>();
                }
            }
            else
            {
                // Existing keys in result are overwritten by first's values, not duplicated.
                foreach (KeyValuePair<TKey,TValue> kvp in first)
                {
                    result[kvp.Key] = kvp.Value;
                }
            }

            if (second != null)
            {
                foreach (KeyValuePair<TKey, TValue> kvp in second)
                {
                    if (addDictionaries == true)
                    {
                        result[kvp.Key] = kvp.Value;
                    }
                    else
                    {
                        result.Remove(kvp.Key);
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the arithmetic operators, copies group as well. Each ability, action and
        /// valid-target value is rebuilt through its own constructor, and the cast zones are copied
        /// one flag at a time.
        /// </summary>
        public static SpellData Clone(SpellData data)
        {
            SpellData result = new SpellData();

            // Entries go through the lazy getters, so the new dictionaries get the custom key
            // comparers.
            foreach (var kvp in data.Abilities)
            {
                result.Abilities[kvp.Key] = new Ability.Information(kvp.Value);
            }

            foreach (var kvp in data.Actions)
            {
                result.Actions[kvp.Key] = new Action.Data(kvp.Value);
            }

            foreach (var kvp in data.ValidTargets)
            {
                result.ValidTargets[kvp.Key] = new FlagEnumContainer<ValidTarget>(kvp.Value);
            }

            foreach (ZoneManager.Zone zone in data.CastZones)
            {
                result.CastZones.SetFlag(zone);
            }

            result.atkrng = data.atkrng;
            result.atkspd = data.atkspd;
            result.castrng = data.castrng;
            result.cost = data.cost;
            result.def = data.def;
            result.dmg = data.dmg;
            result.evasion = data.evasion;
            result.hp = data.hp;
            result.id = data.id;
            result.isCastable = data.isCastable;
            result.isFlying = data.isFlying;
            result.isMinion = data.isMinion;
            result.movespd = data.movespd;
            result.MovespdScale = data.MovespdScale;
            result.name = data.name;
            result.projectile = data.projectile;
            result.Size = data.Size;
            result.group = data.group;

            return result;
        }

        /// <summary>
        /// Instance form of the static Clone, used by the ValidTarget operators.
        /// </summary>
        public SpellData Clone()
        {
            return Clone(this);
        }
    }
}
