/*
 * Base for an onboarding step panel: it caches its RectTransform in Awake and, in Start, calls the
 * overridable OnTypeUpdated once so a subclass can build contents for PanelType.
 */
using UnityEngine;

namespace SummonersLeague.Menu.Onboarding
{
    public class ComponentPanel : MonoBehaviour 
    {
        public enum Type
        {
            None,
            WizardDesign,
            WizardColors,
            WizardEquipment,
            WizardName,
        }

        private Type _type;

        /// <summary>
        /// Setting this rebuilds nothing; it has to be set before the panel's first activation,
        /// because only Start reads it.
        /// </summary>
        public Type PanelType {
            get 
            {
                return _type;
            }
            set
            {
                _type = value;
            }
        }

        private RectTransform myRect;
        public RectTransform Rect {
            get 
            {
                return myRect;
            }
        }

        private void Awake()
        {
            myRect = GetComponent<RectTransform>();
        }

        private void Start()
        {
            OnTypeUpdated();
        }

        protected virtual void OnTypeUpdated() { }
    }
}
