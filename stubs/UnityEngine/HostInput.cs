// Stand-in for the Unity engine (UnityEngine): Input, and the host API that feeds it, touches UI objects and delivers collisions and triggers.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine {
  public class Gyroscope {
    public bool enabled { get; set; }
  }

  public static class Input {
    internal static readonly Dictionary<KeyCode, (bool held, int down, int up)> keys = new Dictionary<KeyCode, (bool, int, int)>();
    public static Vector3 mousePosition { get; internal set; }
    public static Vector3 acceleration { get; internal set; }
    public static Gyroscope gyro { get; } = new Gyroscope();
    static (bool held, int down, int up) state(KeyCode k) => keys.TryGetValue(k, out var s) ? s : (false, -1, -1);
    public static bool GetKey(KeyCode key) => state(key).held;
    public static bool GetKeyDown(KeyCode key) => state(key).down == Time.frameCount;
    public static bool GetKeyUp(KeyCode key) => state(key).up == Time.frameCount;
    public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
    public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
    static Input() { Host.onReset += reset; }
    static void reset() {
      Host.resetPointer(); keys.Clear(); mousePosition = Vector3.zero;
      acceleration = Vector3.zero; gyro.enabled = false;
    }
  }

  public static partial class Host {
    internal static void resetPointer() { pointerOver = null; pressData = null; }
    static GameObject pointerOver;
    static PointerEventData pressData;

    /// <summary>Holds a key (or mouse button KeyCode.Mouse0..) down or lets it go; GetKeyDown/GetKeyUp see it in the next frame.</summary>
    public static void setKey(KeyCode key, bool down) {
      Input.keys.TryGetValue(key, out var s);
      if (s.held == down) return;
      var next = Time.frameCount + 1;
      Input.keys[key] = down ? (true, next, s.up) : (false, s.down, next);
    }
    /// <summary>Moves the mouse to a screen position and holds button 0 down or not.</summary>
    public static void setMouse(Vector2 position, bool down = false) {
      Input.mousePosition = new Vector3(position.x, position.y, 0);
      setKey(KeyCode.Mouse0, down);
    }

    // --- UI pointer, as a touch on the object (its screen point is the centre of the object) ---
    static Camera eventCamera(GameObject go) {
      var canvas = go.GetComponentInParent<Canvas>();
      if (canvas == null) return Camera.main;
      canvas = canvas.rootCanvas;
      return canvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : canvas.worldCamera != null ? canvas.worldCamera : Camera.main;
    }
    static Vector2 screenPoint(GameObject go) {
      var cam = eventCamera(go);
      return cam != null ? (Vector2)cam.WorldToScreenPoint(go.transform.position) : (Vector2)go.transform.position;
    }
    static PointerEventData pointer(GameObject go, Vector2 pos) =>
      new PointerEventData(EventSystem.current) { position = pos, pressPosition = pos, camera = eventCamera(go) };
    /// <summary>Puts a finger down on `go`: pointer enter and pointer down, as the event system sends them. False if `go` is inactive.</summary>
    public static bool press(GameObject go) => go && press(go, screenPoint(go));
    static bool press(GameObject go, Vector2 at) {
      if (!go || !go.activeInHierarchy) return false;
      if (pressData != null) release(pointerOver);
      var d = pressData = pointer(go, at);
      Input.mousePosition = d.position;
      pointerOver = go;
      d.pointerEnter = ExecuteEvents.ExecuteHierarchy(go, d, ExecuteEvents.pointerEnterHandler);
      d.eligibleForClick = true;
      d.pointerPress = ExecuteEvents.ExecuteHierarchy(go, d, ExecuteEvents.pointerDownHandler) ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
      d.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(go);
      if (d.pointerDrag != null) ExecuteEvents.Execute(d.pointerDrag, d, ExecuteEvents.initializePotentialDrag);
      return true;
    }
    /// <summary>Lifts the finger over `go`: pointer up to what was pressed, and a click if it is still the same click handler.</summary>
    public static bool release(GameObject go) {
      var d = pressData;
      if (d == null) return false;
      pressData = null; pointerOver = null;
      ExecuteEvents.Execute(d.pointerPress, d, ExecuteEvents.pointerUpHandler);
      var clickHandler = go ? ExecuteEvents.GetEventHandler<IPointerClickHandler>(go) : null;
      var clicked = d.pointerPress != null && d.pointerPress == clickHandler && d.eligibleForClick;
      if (clicked) ExecuteEvents.Execute(d.pointerPress, d, ExecuteEvents.pointerClickHandler);
      if (d.dragging && d.pointerDrag != null) {
        if (go) ExecuteEvents.ExecuteHierarchy(go, d, ExecuteEvents.dropHandler);
        ExecuteEvents.Execute(d.pointerDrag, d, ExecuteEvents.endDragHandler);
      }
      d.dragging = false; d.pointerDrag = null; d.pointerPress = null;
      if (d.pointerEnter != null) ExecuteEvents.ExecuteHierarchy(d.pointerEnter, d, ExecuteEvents.pointerExitHandler);
      return clicked;
    }
    /// <summary>Taps `go` as a finger would (press then release). True if a click handler got the click.</summary>
    public static bool click(GameObject go) => press(go) && release(go);
    /// <summary>Presses `go` at screen point `from`, drags in steps to `to` (begin drag, drag, end drag) and releases.</summary>
    public static void drag(GameObject go, Vector2 from, Vector2 to, int steps = 5) {
      if (!press(go, from)) return;
      var d = pressData;
      d.eligibleForClick = false;
      if (d.pointerDrag != null) {
        d.dragging = true;
        ExecuteEvents.Execute(d.pointerDrag, d, ExecuteEvents.beginDragHandler);
        var last = from;
        for (var i = 1; i <= steps; i++) {
          var p = Vector2.Lerp(from, to, (float)i / steps);
          d.delta = p - last; d.position = p; last = p;
          ExecuteEvents.Execute(d.pointerDrag, d, ExecuteEvents.dragHandler);
        }
      }
      d.position = to;
      release(go);
    }

    // --- collisions and triggers, delivered as the physics engine would ---
    static Collider2D collider(GameObject go) => go.GetComponent<Collider2D>() ?? go.GetComponentInChildren<Collider2D>(true);
    static void deliver(Collider2D c, string message, object arg) {
      Host.send(c.gameObject, message, arg);
      var rb = c.attachedRigidbody;
      if (rb != null && rb.gameObject != c.gameObject) Host.send(rb.gameObject, message, arg);
    }
    static Collision2D collision(Collider2D self, Collider2D other) {
      var rs = self.attachedRigidbody; var ro = other.attachedRigidbody;
      var rel = (ro != null ? ro.velocity : Vector2.zero) - (rs != null ? rs.velocity : Vector2.zero);
      var a = (Vector2)self.bounds.center; var b = (Vector2)other.bounds.center;
      var normal = (a - b).sqrMagnitude > 0 ? (a - b).normalized : Vector2.up;
      var contact = new ContactPoint2D { point = other.bounds.ClosestPoint(a), normal = normal };
      return new Collision2D { collider = other, otherCollider = self, rigidbody = ro, otherRigidbody = rs, relativeVelocity = rel, _contacts = new[] { contact } };
    }
    static bool pair(GameObject a, GameObject b, out Collider2D ca, out Collider2D cb) {
      ca = a ? collider(a) : null; cb = b ? collider(b) : null;
      return ca != null && cb != null && a.activeInHierarchy && b.activeInHierarchy && ca.enabled && cb.enabled && Physics2D.collides(ca, cb);
    }
    static void contact(Collider2D a, Collider2D b, bool on) {
      if (on) { a.touching.Add(b); b.touching.Add(a); } else { a.touching.Remove(b); b.touching.Remove(a); }
    }
    static void collisionEvent(GameObject a, GameObject b, string message, bool? touching) {
      if (!pair(a, b, out var ca, out var cb)) return;
      if (touching.HasValue) contact(ca, cb, touching.Value);
      deliver(ca, message, collision(ca, cb));
      deliver(cb, message, collision(cb, ca));
    }
    /// <summary>`a` and `b` (their first Collider2D) start touching: OnCollisionEnter2D on both, each with a Collision2D about the other.</summary>
    public static void collide(GameObject a, GameObject b) => collisionEvent(a, b, "OnCollisionEnter2D", true);
    public static void collisionExit(GameObject a, GameObject b) => collisionEvent(a, b, "OnCollisionExit2D", false);
    static void triggerEvent(GameObject obj, GameObject other, string message, bool? touching) {
      if (!pair(obj, other, out var ca, out var cb)) return;
      if (touching.HasValue) contact(ca, cb, touching.Value);
      deliver(ca, message, cb);
      deliver(cb, message, ca);
    }
    /// <summary>`other` enters the trigger `obj`: OnTriggerEnter2D(Collider2D) on both, each with the other's collider.</summary>
    public static void trigger(GameObject obj, GameObject other) => triggerEvent(obj, other, "OnTriggerEnter2D", true);
    public static void triggerStay(GameObject obj, GameObject other) => triggerEvent(obj, other, "OnTriggerStay2D", null);
    public static void triggerExit(GameObject obj, GameObject other) => triggerEvent(obj, other, "OnTriggerExit2D", false);
  }

  public enum KeyCode {
    None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
    Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
    A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Delete = 127,
    Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
    KeypadPeriod, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
    UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
    RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
    Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
  }
}
