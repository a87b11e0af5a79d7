using System.Collections.Generic;
using UnityEngine;
using SummonersLeague.Utils;

namespace SummonersLeague
{
    /// <summary>
    /// The registry of living units, summoners included. A Unit registers its Spell when it
    /// starts and unregisters it when it dies or is destroyed. Summoners are the spells whose data
    /// id is 0: they raise NewSummonerCallback, every other unit NewUnitCallback.
    /// </summary>
    public static class UnitManager
    {
        public delegate bool IsAppropriateTarget<T>(Spell unit, T arg);
        public delegate bool IsAppropriateTarget<T1, T2>(Spell unit, T1 arg1, T2 arg2);
        public delegate void NewUnit(Spell unit);

        public static event NewUnit NewUnitCallback;
        public static event NewUnit NewSummonerCallback;

        private static List<Spell> units = new List<Spell>();

        public static void Register(Spell unit)
        {
            if (units.Contains(unit)) return;
            units.Add(unit);
            NewUnit callback = IsSummoner(unit) ? NewSummonerCallback : NewUnitCallback;
            if (callback != null) callback(unit);
        }

        public static void Unregister(Spell unit)
        {
            units.Remove(unit);
        }

        public static bool IsSummoner(Spell unit)
        {
            return unit.Data.id == (int)SpellUtil.ID.Summoner;
        }

        /// <summary>
        /// A copy, so the caller may go on while units die.
        /// </summary>
        public static List<Spell> GetAllUnits()
        {
            return new List<Spell>(units);
        }

        public static List<Spell> GetAllUnits<T>(IsAppropriateTarget<T> isAppropriateTarget, T arg)
        {
            List<Spell> result = new List<Spell>();
            return GetAllUnits(isAppropriateTarget, arg, ref result);
        }

        /// <summary>
        /// Fills the given list, emptied first.
        /// </summary>
        public static List<Spell> GetAllUnits<T>(IsAppropriateTarget<T> isAppropriateTarget, T arg, ref List<Spell> result)
        {
            result.Clear();
            foreach (Spell unit in units)
            {
                if (isAppropriateTarget(unit, arg)) result.Add(unit);
            }
            return result;
        }

        public static List<Spell> GetAllUnits<T1, T2>(IsAppropriateTarget<T1, T2> isAppropriateTarget, T1 arg1, T2 arg2)
        {
            return units.FindAll(unit => isAppropriateTarget(unit, arg1, arg2));
        }

        /// <summary>
        /// The units that reach, with their edge, within range of the position on the ground.
        /// </summary>
        public static List<Spell> GetAllInRange(Vector3 position, float range)
        {
            return units.FindAll(unit => PlayerNetwork.InRange(position, unit.transform.position, range + unit.Collider.radius));
        }

        public static List<Spell> GetAllSummoners()
        {
            return units.FindAll(IsSummoner);
        }

        public static Spell GetSummoner(uint team)
        {
            return units.Find(unit => IsSummoner(unit) && unit.clientID == team);
        }

        public static bool IsFriendlyUnit(Spell unit, uint team)
        {
            return unit.clientID == team && !IsSummoner(unit);
        }

        public static bool IsEnemyUnit(Spell unit, uint team)
        {
            return unit.clientID != team && !IsSummoner(unit);
        }

        public static bool IsFriendlyUnitOrSummoner(Spell unit, uint team)
        {
            return unit.clientID == team;
        }

        public static bool IsEnemyUnitOrSummoner(Spell unit, uint team)
        {
            return unit.clientID != team;
        }
    }
}
