/*
 * Bit flags, one bit each from 1 to 128, so a single value can combine several with | and each is
 * tested with &.
 */
using System;

namespace SummonersLeague
{
    [Flags]
    public enum ValidTarget
    {
        Minion = 1,
        Summoner = 1 << 1,
        Ground = 1 << 2,
        Damaged = 1 << 3,
        Friendly = 1 << 4,
        Hostile = 1 << 5,
        IgnoreLOS = 1 << 6,
        Stealth = 1 << 7,
    }
}
