/*
 * Stores one bool per distinct non-zero enum value, in an array parallel to a shared static table
 * of those values, so every flag operation is a lookup of the value's index in that table. Values
 * outside the table, such as zero or an undeclared combination of bits, are ignored by the setters
 * and read as unset. The operators build new containers and leave both operands unchanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace SummonersLeague
{
    /// <summary>
    /// A set of the non-zero values of an enum. Indexes run over every such value in the enum's
    /// order (Count, GetEnumAtIndex, this[i] tells whether it is set); enumerating yields the set
    /// ones. Against one value, == and != mean "is set" and "is not set"; + is the union and - the
    /// difference of two sets.
    /// </summary>
    public class FlagEnumContainer<T> : IEnumerable<T> where T : struct, Enum
    {
        /// <summary>
        /// Enum.GetValues lists one entry per name, so Distinct folds aliases that share a value
        /// into one entry, and Count and the indexes then match the distinct values.
        /// </summary>
        private static readonly T[] values = ((T[])Enum.GetValues(typeof(T))).Where(v => Convert.ToInt64(v) != 0).Distinct().ToArray();
        private readonly bool[] flags = new bool[values.Length];

        public FlagEnumContainer() { }

        public FlagEnumContainer(params T[] flags)
        {
            SetFlags(flags);
        }

        public FlagEnumContainer(FlagEnumContainer<T> other)
        {
            // Both instances share T, so the two arrays have the same length and the copy is
            // exact.
            other.flags.CopyTo(flags, 0);
        }

        public int Count { get { return values.Length; } }

        public bool this[int index] { get { return flags[index]; } }

        public T GetEnumAtIndex(int index)
        {
            return values[index];
        }

        public void Add(T flag)
        {
            SetFlag(flag);
        }

        public void SetFlag(T flag)
        {
            Set(flag, true);
        }

        public void UnsetFlag(T flag)
        {
            Set(flag, false);
        }

        public void SetFlags(params T[] flags)
        {
            foreach (T flag in flags) SetFlag(flag);
        }

        public void SetAllFlags()
        {
            Array.Fill(flags, true);
        }

        public void Clear()
        {
            Array.Fill(flags, false);
        }

        public bool IsFlagSet(T flag)
        {
            // IndexOf compares whole enum values, so a combined value such as A|B that no name
            // declares is not found and reads false; its bits are not tested one by one.
            int index = Array.IndexOf(values, flag);
            return index >= 0 && flags[index];
        }

        public bool IsAnyFlagsSet()
        {
            return Array.IndexOf(flags, true) >= 0;
        }

        private void Set(T flag, bool value)
        {
            int index = Array.IndexOf(values, flag);
            if (index >= 0) flags[index] = value;
        }

        public IEnumerator<T> GetEnumerator()
        {
            for (int i = 0; i < values.Length; i++)
            {
                if (flags[i]) yield return values[i];
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public static FlagEnumContainer<T> operator +(FlagEnumContainer<T> first, FlagEnumContainer<T> second)
        {
            // Starts from a copy of first so the result owns its own array. For example, {A,B} +
            // {B,C} gives {A,B,C}, and {A,B} - {B,C} gives {A}.
            FlagEnumContainer<T> result = new FlagEnumContainer<T>(first);
            foreach (T flag in second) result.SetFlag(flag);
            return result;
        }

        public static FlagEnumContainer<T> operator -(FlagEnumContainer<T> first, FlagEnumContainer<T> second)
        {
            FlagEnumContainer<T> result = new FlagEnumContainer<T>(first);
            foreach (T flag in second) result.UnsetFlag(flag);
            return result;
        }

        public static bool operator ==(FlagEnumContainer<T> container, T flag)
        {
            return container.IsFlagSet(flag);
        }

        public static bool operator !=(FlagEnumContainer<T> container, T flag)
        {
            return !container.IsFlagSet(flag);
        }
    }

    public class EffectFlagEnumContainer : FlagEnumContainer<Spell.Effects> { }
}
