using UnityEngine;

namespace SummonersLeague
{
    /// <summary>
    /// Sits on the cast indicator and tells which unit the pointer is over while it shows, the unit
    /// a support dropped there would aim at (null over the ground).
    /// </summary>
    public class HoverIndicator : MonoBehaviour
    {
        public event Spell.NewTarget newHoverTargetCallback;

        private Spell hoverTarget;

        private void Update()
        {
            Vector3 point = Input.touchCount > 0 ? (Vector3)Input.GetTouch(0).position : Input.mousePosition;
            Spell target = null;
            RaycastHit hit;
            if (Physics.Raycast(Camera.main.ScreenPointToRay(point), out hit))
                target = hit.collider.GetComponentInParent<Spell>();

            if (target != hoverTarget)
            {
                hoverTarget = target;
                if (newHoverTargetCallback != null)
                    newHoverTargetCallback(target);
            }
        }

        // Shown again, it reports its first target anew, as listeners reset themselves on showing.
        private void OnDisable()
        {
            hoverTarget = null;
        }
    }
}
