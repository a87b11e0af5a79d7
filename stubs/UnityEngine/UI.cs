// Stand-in for the engine's UnityEngine.UI (and Canvas): graphics keep their values and draw nothing; Button,
// Dropdown, InputField, Slider and ScrollRect raise their events as the engine's do.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    /// <summary>
    /// Value-holding versions of the engine's UI widgets. The Slider, Dropdown and InputField
    /// setters clamp or trim their input and raise the change event only when the stored value
    /// changes. Pointer callbacks from an event system drive clicks and scroll drags.
    /// </summary>
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public int sortingOrder;
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
        [SerializeField] Material m_Material;
        public static Material defaultGraphicMaterial { get; } = new Material(Shader.Find("UI/Default"));
        // With none set, the shared default UI material, as in the engine.
        public Material material { get => m_Material ?? defaultGraphicMaterial; set => m_Material = value; }
        public RectTransform rectTransform => (RectTransform)gameObject.AddComponent(typeof(RectTransform));
        public Canvas canvas => GetComponentInParent<Canvas>();
    }
    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public Sprite sprite, overrideSprite;
        public Type type;
        public bool preserveAspect;
        [SerializeField] float m_FillAmount = 1f;
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
        public void SetNativeSize() { if (sprite != null) rectTransform.sizeDelta = sprite.rect.size; }
    }

    public class Text : MaskableGraphic
    {
        public string text = "";
        public int fontSize = 14;
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
        public Graphic targetGraphic;
        /// <summary>
        /// Only the flag counts here, whereas the engine also refuses interaction when a parent
        /// CanvasGroup disallows it.
        /// </summary>
        public virtual bool IsInteractable() => interactable;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new();
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable()) onClick.Invoke();
        }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new();
        /// <summary>
        /// Plain fields here, so changing a bound leaves the current value as it is, whereas the
        /// engine's setters clamp the value to the new range.
        /// </summary>
        public float minValue, maxValue = 1f;
        public bool wholeNumbers;
        [SerializeField] float m_Value;
        public float value
        {
            get => m_Value;
            set { float v = Mathf.Clamp(wholeNumbers ? Mathf.Round(value) : value, minValue, maxValue); if (v != m_Value) { m_Value = v; onValueChanged.Invoke(v); } }
        }
    }

    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public string text;
            public Sprite image;
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
        }
        [Serializable] public class DropdownEvent : UnityEvent<int> { }
        public List<OptionData> options = new();
        public DropdownEvent onValueChanged = new();
        public Text captionText;
        [SerializeField] int m_Value;
        public int value
        {
            get => m_Value;
            set { int v = Mathf.Clamp(value, 0, Math.Max(0, options.Count - 1)); if (v != m_Value) { m_Value = v; RefreshShownValue(); onValueChanged.Invoke(v); } }
        }
        public void AddOptions(List<OptionData> list) { options.AddRange(list); RefreshShownValue(); }
        public void AddOptions(List<string> list) => AddOptions(list.Select(s => new OptionData(s)).ToList());
        public void ClearOptions() { options.Clear(); m_Value = 0; RefreshShownValue(); }
        public void RefreshShownValue() { if (captionText != null) captionText.text = m_Value < options.Count ? options[m_Value].text : ""; }
    }

    public class InputField : Selectable
    {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        public OnChangeEvent onValueChanged = new();
        public SubmitEvent onEndEdit = new();
        public Text textComponent;
        public int characterLimit;
        [SerializeField] string m_Text = "";
        public string text
        {
            get => m_Text;
            set
            {
                string v = value ?? "";
                if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
                if (v == m_Text) return;
                m_Text = v;
                if (textComponent != null) textComponent.text = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    // Dragging moves the content with the pointer; the normalized position is the view's place within the content's
    // scrollable range (0 = left/bottom), as in the engine; a drag past either end is pulled back when it ends.
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
        public RectTransform content, viewport;
        public bool horizontal = true, vertical = true;
        public ScrollRectEvent onValueChanged = new();
        /// <summary>
        /// Only ever set to zero here, so a released drag stops dead, whereas the engine's default
        /// inertia keeps the content moving.
        /// </summary>
        public Vector2 velocity { get; set; }
        [NonSerialized] Vector2 pointerStart, contentStart;
        [NonSerialized] bool dragging;

        RectTransform View => viewport != null ? viewport : (RectTransform)transform;
        float Normalized(int axis)
        {
            if (content == null) return 0f;
            float range = content.rect.size[axis] - View.rect.size[axis], offset = View.rect.min[axis] - (content.localPosition[axis] + content.rect.min[axis]);
            return range <= 0f ? (offset > 0f ? 1f : 0f) : offset / range;
        }
        void SetNormalized(int axis, float value)
        {
            if (content == null) return;
            Vector3 lp = content.localPosition;
            lp[axis] = View.rect.min[axis] - value * (content.rect.size[axis] - View.rect.size[axis]) - content.rect.min[axis];
            content.localPosition = lp;
            onValueChanged.Invoke(normalizedPosition);
        }
        public float horizontalNormalizedPosition { get => Normalized(0); set => SetNormalized(0, value); }
        public float verticalNormalizedPosition { get => Normalized(1); set => SetNormalized(1, value); }
        public Vector2 normalizedPosition { get => new(Normalized(0), Normalized(1)); set { SetNormalized(0, value.x); SetNormalized(1, value.y); } }
        public void StopMovement() => velocity = Vector2.zero;

        public virtual void OnInitializePotentialDrag(PointerEventData eventData) => velocity = Vector2.zero;
        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            // Any button starts a drag here, whereas the engine drags only with the left button.
            if (!IsActive() || content == null) return;
            pointerStart = eventData.position;
            contentStart = content.anchoredPosition;
            dragging = true;
        }
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!dragging || !IsActive()) return;
            // Uses raw screen pixels, so canvas scaling is ignored, whereas the engine converts
            // the pointer into the view's local space.
            Vector2 d = eventData.position - pointerStart;
            content.anchoredPosition = contentStart + new Vector2(horizontal ? d.x : 0f, vertical ? d.y : 0f);
            onValueChanged.Invoke(normalizedPosition);
        }
        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (!dragging) return;
            dragging = false;
            Vector2 n = normalizedPosition;
            if (horizontal && n.x != Mathf.Clamp01(n.x)) SetNormalized(0, Mathf.Clamp01(n.x));
            if (vertical && n.y != Mathf.Clamp01(n.y)) SetNormalized(1, Mathf.Clamp01(n.y));
        }
    }
}
