using System;

namespace SummonersLeague
{
    public class Projectiles
    {
        public enum Type
        {
            None,
            Boulder,
            Firepuke,
            Fireflash,
            Frostblast,
            Heal,
        }

        /// <summary>
        /// Matches the member name, ignoring case; an unknown name gives None and false.
        /// </summary>
        public static bool TryGetTypeFromString(string typeString, out Type type)
        {
            return Enum.TryParse(typeString, true, out type) && Enum.IsDefined(typeof(Type), type);
        }
    }
}
