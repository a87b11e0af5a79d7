using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SummonersLeague
{
    /// <summary>
    /// One card of the hand: shows its spell's name and cost, and dragged onto the field casts it.
    /// It follows the pointer while dragged and goes back to its place in the hand on the drop.
    /// </summary>
    public class HandCard : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerUpHandler
    {
        [SerializeField]
        private Text nameText;
        [SerializeField]
        private Text costText;

        /// <summary>
        /// An inactive card cannot be dragged; the tutorial leaves only the card it shows active.
        /// </summary>
        [HideInInspector]
        public bool active = true;

        private HandManager handManager;
        private Vector3 handPosition;
        private bool dragging;

        public int HandIndex { get; private set; }
        public int SpellID { get; private set; }

        public void Init(HandManager handManager, int handIndex)
        {
            this.handManager = handManager;
            HandIndex = handIndex;
            SpellID = -1;
        }

        public void SetSpell(SpellData data)
        {
            SpellID = data.id;
            nameText.text = data.name;
            costText.text = data.cost.ToString();
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (!active)
                return;
            dragging = true;
            handPosition = transform.position;
            handManager.ShowCastZones(HandIndex);
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (dragging)
                transform.position = eventData.position;
        }

        // The drop is taken from whichever of end-drag and pointer-up comes first.
        public void OnEndDrag(PointerEventData eventData)
        {
            Drop(eventData.position);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            Drop(eventData.position);
        }

        private void Drop(Vector2 screenPoint)
        {
            if (!dragging)
                return;
            dragging = false;
            transform.position = handPosition;
            handManager.CastCard(HandIndex, screenPoint);
        }
    }
}
