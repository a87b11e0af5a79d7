/*
 * Keeps a map point in one of three states and shows the sprite for that state. A tap on an
 * unlocked or current point raises the pressed event first, then the click event carrying the
 * point itself.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace SummonersLeague.Menu
{
    /// <summary>
    /// A tappable point on the campaign map; a locked point ignores taps.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class MapPoint : MonoBehaviour, IPointerClickHandler
    {
        public enum State
        {
            Locked,
            Unlocked,
            Current
        }

#region Connections
        [SerializeField]
        private Image pointImage = null;
        [SerializeField]
        private Sprite lockedSprite = null;
        [SerializeField]
        private Sprite unlockedSprite = null;
        [SerializeField]
        private Sprite currentSprite = null;
#endregion

        [SerializeField]
        private float selectedAnimationScale = 1;
        public float SelectedAnimationScale { get { return selectedAnimationScale; } }

        public event System.Action OnPressedCallback;
        public event System.Action<MapPoint> OnClickCallback;

        private State currentState = State.Locked;
        public State CurrentState
        {
            get { return currentState; }
            set
            {
                currentState = value;
                // Locked and Current get their own sprites, and every other value, here Unlocked,
                // gets the unlocked sprite. The starting Locked value sets no sprite until the
                // property is first assigned.
                pointImage.sprite = value == State.Locked ? lockedSprite : (value == State.Current ? currentSprite : unlockedSprite);
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // A locked point swallows the tap, so neither event fires.
            if (currentState == State.Locked)
                return;

            if (OnPressedCallback != null)
                OnPressedCallback();
            if (OnClickCallback != null)
                OnClickCallback(this);
        }
    }
}
