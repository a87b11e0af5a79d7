using UnityEngine;

namespace SummonersLeague
{
    /// <summary>
    /// A player's mana. While enabled it regenerates Rate × ManaRate per second up to Max; casting
    /// a spell pays its cost.
    /// </summary>
    public class Mana : MonoBehaviour
    {
        public static float Max = 10f;
        public static float Rate = 1f;
        public static float StartValue;

        public float CurMana;
        /// <summary>
        /// This player's factor on Rate.
        /// </summary>
        public float ManaRate;
        public float StartMana;

        private void Awake()
        {
            ManaRate = 1f;
            StartMana = StartValue;
        }

        private void Update()
        {
            CurMana = Mathf.Min(Max, CurMana + Time.deltaTime * Rate * ManaRate);
        }

        public bool CanCastSpell(int id)
        {
            return CurMana >= Cost(id);
        }

        public void CastSpell(int id)
        {
            CurMana -= Cost(id);
        }

        public void RestoreMana(int id)
        {
            CurMana = Mathf.Min(Max, CurMana + Cost(id));
        }

        public void Restart()
        {
            CurMana = StartMana;
        }

        private static int Cost(int id)
        {
            return ProfileManager.Instance.xmlParser.Spells[id].cost;
        }
    }
}
