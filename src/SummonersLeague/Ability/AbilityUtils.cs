/*
 * Converts between the ability Type enum and its names. Parsing first tries Enum.Parse and, if
 * that throws, falls back to a case-insensitive scan of the enum names, returning Type.None when
 * nothing matches.
 */
using System;

namespace SummonersLeague.Ability
{
    public static class AbilityUtils
    {
        public static Type StringToType(string typeString)
        {
            Type type = Type.None;

            // Enum.Parse throws on null or unknown names and is case-sensitive. A null string is
            // caught and matches no name, so it yields Type.None.
            try {
                type = (Type)Enum.Parse(typeof(Type), typeString);
            } catch (Exception) {
                foreach (var t in Enum.GetValues(typeof(Type))) {
                    Type abilityType = (Type)t;

                    if (string.Compare(typeString, abilityType.ToString(), true) == 0) {
                        type = abilityType;
                        break;
                    }
                }
            }

            return type;
        }

        public static string TypeToString(Type type) {
            return type.ToString();
        }
    }

    /// <summary>
    /// Equality is plain enum comparison, and the hash is the enum's underlying integer value.
    /// </summary>
    public struct TypeEqualityComparer : System.Collections.Generic.IEqualityComparer<Type> {
        public bool Equals(Type x, Type y) {
            return x == y;
        }

        public int GetHashCode(Type obj) {
            return (int)obj;
        }
    }
}
