using UnityEngine;

namespace SummonersLeague
{
    /// <summary>
    /// Passes a unit's animation events, which the clips send by function name, on to its
    /// listeners: OnAttackEvent(string) to DamageCallback ("Melee", "Attack", "Support"),
    /// OnEffectEvent(string) to EffectCallback (an Effects.Type name), OnActionsEvent(int) to
    /// ActionsCallback (non-zero enables) and OnDeathEvent() to DeathCallback.
    /// </summary>
    public class AnimationEventHandler : MonoBehaviour
    {
        public event System.Action DeathCallback;
        public event System.Action<bool> ActionsCallback;
        public event System.Action<string> DamageCallback;
        public event System.Action<string> EffectCallback;

        public void OnAttackEvent(string name)
        {
            if (DamageCallback != null)
                DamageCallback(name);
        }

        public void OnEffectEvent(string name)
        {
            if (EffectCallback != null)
                EffectCallback(name);
        }

        public void OnActionsEvent(int enable)
        {
            if (ActionsCallback != null)
                ActionsCallback(enable != 0);
        }

        public void OnDeathEvent()
        {
            if (DeathCallback != null)
                DeathCallback();
        }
    }
}
