/*
 * One choice button in an onboarding step. Setting SelectionType stores the choice and rewrites
 * the button label, and a press raises onButtonClick with that type so the owning panel can apply
 * it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SummonersLeague.Menu.Onboarding
{
    public class Selection : MonoBehaviour
    {
        public enum Type
        {
            None,

            Design_NoHat,
            Design_HatCape,
            Design_NoCape,
            Design_NoHatOrCape,

            Color_Blue,
            Color_Green,
            Color_Red,

            Equipment_Ring,
            Equipment_Staff,
            Equipment_Sword,
        }

        [SerializeField] private Button button;
        private Type _type;

        /// <summary>
        /// The setter goes through SetType, so the label is rewritten whenever the type changes.
        /// </summary>
        public Type SelectionType
        {
            get 
            {
                return _type;
            }
            set
            {
                SetType(value);
            }
        }

        public delegate void OnButtonClick(Type type);
        public event OnButtonClick onButtonClick;

        private void SetType(Type type)
        {
            _type = type;
            // Takes the first Text found under the button, so the button needs one in its
            // children.
            button.GetComponentInChildren<Text>().text = TypeToString(type);
        }

        /// <summary>
        /// Maps each choice to its short label, for example Design_HatCape to Both and
        /// Design_NoHatOrCape to None; the None value itself falls through to its enum name.
        /// </summary>
        private string TypeToString(Type type)
        {
            string returnValue = string.Empty;
            switch (type)
            {
                case Type.Color_Blue:
                    returnValue = "Blue";
                    break;
                case Type.Color_Green:
                    returnValue = "Green";
                    break;
                case Type.Color_Red:
                    returnValue = "Red";
                    break;
                case Type.Design_HatCape:
                    returnValue = "Both";
                    break;
                case Type.Design_NoCape:
                    returnValue = "No Cape";
                    break;
                case Type.Design_NoHat:
                    returnValue = "No Hat";
                    break;
                case Type.Design_NoHatOrCape:
                    returnValue = "None";
                    break;
                case Type.Equipment_Ring:
                    returnValue = "Ring";
                    break;
                case Type.Equipment_Staff:
                    returnValue = "Staff";
                    break;
                case Type.Equipment_Sword:
                    returnValue = "Sword";
                    break;
                default:
                    returnValue = type.ToString();
                    break;
            }
            return returnValue;
        }

        public void OnButtonPressed()
        {
            // With no subscriber, a press does nothing.
            if(onButtonClick != null)
            {
                onButtonClick(SelectionType);
            }
        }
    }
}
