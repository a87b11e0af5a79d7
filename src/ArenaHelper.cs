using System.Collections.Generic;
using UnityEngine;

namespace ArenaHelper
{
    public enum ArenaType
    {
        ClassicArena,
        SnowArena,
    }

    /// <summary>
    /// The match scene's arenas, one per ArenaType in its order; SetArena shows the chosen one
    /// alone.
    /// </summary>
    [System.Serializable]
    public class ArenaSwitcher
    {
        public List<GameObject> arenas = new List<GameObject>();

        public void SetArena(ArenaType arenaType)
        {
            for (int i = 0; i < arenas.Count; i++)
            {
                if (arenas[i] != null) arenas[i].SetActive(i == (int)arenaType);
            }
        }
    }
}
