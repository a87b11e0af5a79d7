/*
 * Deactivates its own GameObject when a given spell's health reports death. HookupToSpell looks up
 * the Spell component and subscribes to its death callback.
 */
using UnityEngine;

namespace SummonersLeague
{
    public class DisableOnSpellDeath : MonoBehaviour
    {
        public void HookupToSpell(GameObject spellGO)
        {
            Spell spell = null;
            // When the lookup returns false, no handler is added. Each successful call adds one
            // more handler.
            if (SummonersLeague.Utils.General.GetComponent(ref spell, spellGO))
            {
                spell.Health.DeathCallback += (GameObject health) => { DisableOnDeath(); };
            }
        }

        protected void DisableOnDeath()
        {
            gameObject.SetActive(false);
        }
    }
}
