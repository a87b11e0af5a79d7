/*
 * Lists the effect kinds as an enum and maps their names back to enum values. TryGetTypeFromString
 * compares a string exactly against each member name. On a match it gives that member and true;
 * otherwise it gives HealEffect and false, so every member's name round-trips through it.
 */
using UnityEngine;

namespace SummonersLeague
{
    public class Effects
    {
        /// <summary>
        /// Members take implicit values from declaration order, starting at 0. Inserting or
        /// reordering entries changes the integer behind each later name; for example, StunEffect
        /// is 23 and RockArmorEffect is 24.
        /// </summary>
        public enum Type
        {
            /// <summary>
            /// As the first member, HealEffect is 0, the same as default(Type).
            /// </summary>
            HealEffect,


            SummonerDeathEffect,
            DeathEffect,
            ExplosionEffect,

            DamageEffect,

            SpawnEffect,
            SpellCastEffect,

            FireEffect,

            /// Class ones
            FirepukeHitEffect,
            FirepukeEffect,

            FireflashHitEffect,
            OutburstEffect,

            RockArmorParticle,
            RockArmorSpawnEffect,
            PoolOfDroolSpawnEffect,

            FrostblastHitEffect,
            EarthshakeEffect,
            IceShatterEffect,

            UpgradeEffect,

            BoulderHitEffect,

            BloomEffect,
            TauntEffect,
            TauntedEffect,

            StunEffect,
            RockArmorEffect,
        }

        /// <summary>
        /// Matching is ordinal and case-sensitive, so "stunEffect" or " StunEffect" fall to
        /// default, and a null string also reaches default because it equals no case label. Every
        /// enum member has a case spelled like its name, so a new member needs a new case here or
        /// its name will fail to parse.
        /// </summary>
        public static bool TryGetTypeFromString(out Type type, string typeString)
        {
            switch (typeString)
            {
                case "PoolOfDroolSpawnEffect":
                    type = Type.PoolOfDroolSpawnEffect;
                    break;
                case "RockArmorSpawnEffect":
                    type = Type.RockArmorSpawnEffect;
                    break;
                case "FrostblastHitEffect":
                    type = Type.FrostblastHitEffect;
                    break;
                case "SummonerDeathEffect":
                    type = Type.SummonerDeathEffect;
                    break;
                case "FireflashHitEffect":
                    type = Type.FireflashHitEffect;
                    break;
                case "FirepukeHitEffect":
                    type = Type.FirepukeHitEffect;
                    break;
                case "RockArmorParticle":
                    type = Type.RockArmorParticle;
                    break;
                case "EarthshakeEffect":
                    type = Type.EarthshakeEffect;
                    break;
                case "IceShatterEffect":
                    type = Type.IceShatterEffect;
                    break;
                case "BoulderHitEffect":
                    type = Type.BoulderHitEffect;
                    break;
                case "ExplosionEffect":
                    type = Type.ExplosionEffect;
                    break;
                case "SpellCastEffect":
                    type = Type.SpellCastEffect;
                    break;
                case "RockArmorEffect":
                    type = Type.RockArmorEffect;
                    break;
                case "OutburstEffect":
                    type = Type.OutburstEffect;
                    break;
                case "FirepukeEffect":
                    type = Type.FirepukeEffect;
                    break;
                case "TauntedEffect":
                    type = Type.TauntedEffect;
                    break;
                case "UpgradeEffect":
                    type = Type.UpgradeEffect;
                    break;
                case "DamageEffect":
                    type = Type.DamageEffect;
                    break;
                case "DeathEffect":
                    type = Type.DeathEffect;
                    break;
                case "SpawnEffect":
                    type = Type.SpawnEffect;
                    break;
                case "BloomEffect":
                    type = Type.BloomEffect;
                    break;
                case "TauntEffect":
                    type = Type.TauntEffect;
                    break;
                case "FireEffect":
                    type = Type.FireEffect;
                    break;
                case "HealEffect":
                    type = Type.HealEffect;
                    break;
                case "StunEffect":
                    type = Type.StunEffect;
                    break;
                // The out parameter must be assigned on every path, so the fallback reuses
                // HealEffect. Callers must check the returned bool, since a genuine "HealEffect"
                // yields the same value.
                default:
                    type = Type.HealEffect;
                    return false;
            }
            // Reached only through the break of a matched case.
            return true;
        }
    }
}
