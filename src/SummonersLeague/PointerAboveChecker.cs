using UnityEngine;
using UnityEngine.EventSystems;

namespace SummonersLeague
{
    /// <summary>
    /// Tells whether the pointer is over this UI element, so a drag over it aims at nothing on the
    /// field.
    /// </summary>
    public class PointerAboveChecker : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public static bool PointerAbove { get; private set; }

        public void OnPointerEnter(PointerEventData eventData)
        {
            PointerAbove = true;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            PointerAbove = false;
        }

        private void OnDisable()
        {
            PointerAbove = false;
        }
    }
}
