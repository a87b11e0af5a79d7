/*
 * Holds an ability's trigger map (trigger to whether UndoAbility is hooked instead of DoAbility)
 * and its named float parameters. The copy constructor fills new dictionaries, so edits to the
 * copy leave the source unchanged.
 */
using System.Collections.Generic;

namespace SummonersLeague.Ability
{
    public class Information
    {
        public Dictionary<TriggerType, bool> triggers = new Dictionary<TriggerType, bool>();
        public Dictionary<string, float> parameters = new Dictionary<string, float>();

        public Information() { }

        public Information(Information info) {
            foreach (var kvp in info.triggers) {
                triggers[kvp.Key] = kvp.Value;
            }

            foreach(var kvp in info.parameters) {
                parameters[kvp.Key] = kvp.Value;
            }
        }
    }
}
