// Stand-in for the Unity engine (UnityEngine.EventSystems): pointer event data, handler interfaces, UIBehaviour, EventSystem, ExecuteEvents.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.EventSystems {
  /// <summary>
  /// Unity's event data and EventSystem do much more than this stub: here EventSystem processes no
  /// input and only keeps the list of enabled systems, so current returns the first one that is not
  /// destroyed.
  /// </summary>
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
  public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }
  public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData eventData); }

  public class BaseEventData {
    /// <summary>
    /// The event system argument is dropped, while Unity's BaseEventData keeps it.
    /// </summary>
    public BaseEventData(EventSystem eventSystem) { }
  }

  public class PointerEventData : BaseEventData {
    public enum InputButton { Left, Right, Middle }
    public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    internal Camera camera;
    public GameObject pointerEnter { get; set; }
    public GameObject pointerPress { get; set; }
    public GameObject pointerDrag { get; set; }
    public bool eligibleForClick { get; set; }
    public bool dragging { get; set; }
    public Vector2 position { get; set; }
    public Vector2 delta { get; set; }
    public Vector2 pressPosition { get; set; }
    public Vector2 scrollDelta { get; set; }
    public InputButton button { get; set; }
    /// <summary>
    /// Unity takes this camera from the module of the press raycast; this stub reads it from an
    /// internal field instead.
    /// </summary>
    public Camera pressEventCamera => camera;
  }

  public abstract class UIBehaviour : MonoBehaviour {
    protected virtual void Awake() { }
    protected virtual void OnEnable() { }
    protected virtual void Start() { }
    protected virtual void OnDisable() { }
    protected virtual void OnDestroy() { }
    protected virtual void OnRectTransformDimensionsChange() { }
    public virtual bool IsActive() => isActiveAndEnabled;
  }

  public class EventSystem : UIBehaviour {
    static readonly List<EventSystem> systems = new List<EventSystem>();
    public static EventSystem current => systems.FirstOrDefault(s => s);
    protected override void OnEnable() { if (!systems.Contains(this)) systems.Add(this); }
    protected override void OnDisable() => systems.Remove(this);
  }

  public static class ExecuteEvents {
    public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);
    public static readonly EventFunction<IPointerEnterHandler> pointerEnterHandler = (h, d) => h.OnPointerEnter((PointerEventData)d);
    public static readonly EventFunction<IPointerExitHandler> pointerExitHandler = (h, d) => h.OnPointerExit((PointerEventData)d);
    public static readonly EventFunction<IPointerDownHandler> pointerDownHandler = (h, d) => h.OnPointerDown((PointerEventData)d);
    public static readonly EventFunction<IPointerUpHandler> pointerUpHandler = (h, d) => h.OnPointerUp((PointerEventData)d);
    public static readonly EventFunction<IPointerClickHandler> pointerClickHandler = (h, d) => h.OnPointerClick((PointerEventData)d);
    public static readonly EventFunction<IInitializePotentialDragHandler> initializePotentialDrag = (h, d) => h.OnInitializePotentialDrag((PointerEventData)d);
    public static readonly EventFunction<IBeginDragHandler> beginDragHandler = (h, d) => h.OnBeginDrag((PointerEventData)d);
    public static readonly EventFunction<IDragHandler> dragHandler = (h, d) => h.OnDrag((PointerEventData)d);
    public static readonly EventFunction<IEndDragHandler> endDragHandler = (h, d) => h.OnEndDrag((PointerEventData)d);
    public static readonly EventFunction<IDropHandler> dropHandler = (h, d) => h.OnDrop((PointerEventData)d);
    public static readonly EventFunction<IScrollHandler> scrollHandler = (h, d) => h.OnScroll((PointerEventData)d);

    static List<T> handlers<T>(GameObject go) where T : IEventSystemHandler =>
      go == null || !go.activeInHierarchy ? new List<T>()
        : go.GetComponents<Component>().Where(c => c is not Behaviour b || b.isActiveAndEnabled).OfType<T>().ToList();
    /// <summary>Calls `functor` on every active and enabled component of `target` that handles T; false if none does.</summary>
    public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler {
      var hs = handlers<T>(target);
      // Here an exception thrown by a handler reaches the caller and skips the handlers after it,
      // while Unity's Execute catches and logs each one and goes on.
      foreach (var h in hs) functor(h, eventData);
      return hs.Count > 0;
    }
    /// <summary>The nearest object from `root` up its parents that handles T.</summary>
    public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler {
      for (var t = root == null ? null : root.transform; t != null; t = t.parent)
        if (handlers<T>(t.gameObject).Count > 0) return t.gameObject;
      return null;
    }
    public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler {
      var go = GetEventHandler<T>(root);
      if (go != null) Execute(go, eventData, callbackFunction);
      return go;
    }
  }
}
