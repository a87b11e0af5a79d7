using System.Collections.Generic;

namespace SummonersLeague
{
    /// <summary>
    /// The local player's profile: name, record and chosen deck of spell ids.
    /// </summary>
    public class Player
    {
        public string playerName;
        public string teamName;
        public int played;
        public int won;
        public int draws;
        public int kills;
        public List<int> deck = new List<int>();
    }
}
