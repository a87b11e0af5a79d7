using UnityEngine;
using UnityEngine.Networking;

namespace SummonersLeague
{
    /// <summary>
    /// Makes its Spell one of the living units: registers it with UnitManager when it starts (its
    /// data and team are set by then), and unregisters it when it dies or is destroyed. On the
    /// server a death also kills the spell, which plays its death and removes it.
    /// </summary>
    public class Unit : NetworkBehaviour
    {
        private Spell spell;

        private void Start()
        {
            spell = GetComponent<Spell>();
            spell.Health.DeathCallback += OnDeath;
            UnitManager.Register(spell);
        }

        private void OnDeath(GameObject healthGO)
        {
            UnitManager.Unregister(spell);
            if (NetworkServer.active) spell.KillSpell();
        }

        private void OnDestroy()
        {
            UnitManager.Unregister(spell);
        }
    }
}
