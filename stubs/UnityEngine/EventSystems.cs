// Stand-in for the engine's UnityEngine.EventSystems: pointer event data, the handler interfaces, and ExecuteEvents
// (which the host uses to deliver clicks and drags to an object's handlers). No hit testing.
using System.Linq;
namespace UnityEngine.EventSystems;

public interface IEventSystemHandler { }
public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
public interface IInitializePotentialDragHandler : IEventSystemHandler { void OnInitializePotentialDrag(PointerEventData eventData); }
public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

public class UIBehaviour : MonoBehaviour
{
    public virtual bool IsActive() => isActiveAndEnabled;
}

public class EventSystem : UIBehaviour
{
    /// <summary>
    /// Searches the scene on every read in this stub; Unity returns the event system it has made
    /// current, without a search.
    /// </summary>
    public static EventSystem current => FindObjectOfType<EventSystem>();
    public GameObject currentSelectedGameObject { get; private set; }
    /// <summary>
    /// Only stores the object in this stub; Unity also sends deselect and select events to the old
    /// and new selection.
    /// </summary>
    public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;
}

public class BaseEventData
{
    /// <summary>
    /// The event system argument is dropped in this stub; Unity keeps it on the event data.
    /// </summary>
    public BaseEventData(EventSystem eventSystem) { }
    public bool used { get; private set; }
    public void Use() => used = true;
}

public class PointerEventData : BaseEventData
{
    public enum InputButton { Left, Right, Middle }
    public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    public Vector2 position { get; set; }
    public Vector2 delta { get; set; }
    public Vector2 pressPosition { get; set; }
    public InputButton button { get; set; }
    public int pointerId { get; set; }
    public int clickCount { get; set; }
    public bool dragging { get; set; }
    public GameObject pointerEnter { get; set; }
    public GameObject pointerPress { get; set; }
    public GameObject pointerDrag { get; set; }
}

public static class ExecuteEvents
{
    public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);
    static PointerEventData P(BaseEventData d) => (PointerEventData)d;
    public static EventFunction<IPointerEnterHandler> pointerEnterHandler => (h, d) => h.OnPointerEnter(P(d));
    public static EventFunction<IPointerExitHandler> pointerExitHandler => (h, d) => h.OnPointerExit(P(d));
    public static EventFunction<IPointerDownHandler> pointerDownHandler => (h, d) => h.OnPointerDown(P(d));
    public static EventFunction<IPointerUpHandler> pointerUpHandler => (h, d) => h.OnPointerUp(P(d));
    public static EventFunction<IPointerClickHandler> pointerClickHandler => (h, d) => h.OnPointerClick(P(d));
    public static EventFunction<IInitializePotentialDragHandler> initializePotentialDrag => (h, d) => h.OnInitializePotentialDrag(P(d));
    public static EventFunction<IBeginDragHandler> beginDragHandler => (h, d) => h.OnBeginDrag(P(d));
    public static EventFunction<IDragHandler> dragHandler => (h, d) => h.OnDrag(P(d));
    public static EventFunction<IEndDragHandler> endDragHandler => (h, d) => h.OnEndDrag(P(d));

    static T[] Handlers<T>(GameObject go) => go == null ? new T[0] : go.GetComponents<Component>().Where(c => c is T && (!(c is Behaviour b) || b.isActiveAndEnabled)).Cast<T>().ToArray();
    // Calls the functor on every active, enabled handler of type T on target; true if there was one.
    public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
    {
        T[] handlers = Handlers<T>(target);
        foreach (var h in handlers) Engine.Guard(() => functor(h, eventData));
        return handlers.Length > 0;
    }
    // The first object from root upward that handles T.
    public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
    {
        for (Transform t = root?.transform; t != null; t = t.parent) if (Handlers<T>(t.gameObject).Length > 0) return t.gameObject;
        return null;
    }
    public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
    {
        GameObject go = GetEventHandler<T>(root);
        Execute(go, eventData, callbackFunction);
        return go;
    }
}
