/*
 * Fires configured enter and exit events when an object whose tag matches tagMask starts or stops
 * touching this object, through either 2D collisions or 2D triggers. Each handler filters the
 * other object through checkTag, then runs the plain code events, the code events given that
 * object, and the UnityEvent, in that order.
 */
using JetBrains.Annotations;
using com.beltelor.LORVARELLib.Components.Interfaces;
using UnityEngine;
using AdvancedInspector;
using Assets.modules.code_events.Events;
using UnityEngine.Events;

[AdvancedInspector(true)]
public class UnityEventOnTagEnterExit : MonoBehaviour, IMB_OnTriggerEnter2D, IMB_OnTriggerExit2D, IMB_OnCollisionEnter2D, IMB_OnCollisionExit2D 
{
  [SerializeField, NotNull, CreateDerived] private CodeEvent[] codeEventsOnEnter = CodeEvent.empty;
  [SerializeField, NotNull, CreateDerived] private CodeEvent[] codeEventsOnExit = CodeEvent.empty;
  [SerializeField, NotNull, CreateDerived] private CodeEventGameObject[] codeEventCollisionOnEnter = CodeEventGameObject.empty;
  [SerializeField, NotNull, CreateDerived] private CodeEventGameObject[] codeEventCollisionOnExit = CodeEventGameObject.empty;

  public bool onlyOnce = true;

  [TextField(TextFieldType.Tag)]
  public string tagMask;

  [SerializeField] private UnityEvent unityEventOnEnter;
  [SerializeField] private UnityEvent unityEventOnExit;

  /// <summary>
  /// Shared by all four handlers and set by collision or trigger exit; once it is true and
  /// onlyOnce is set, checkTag rejects every later event of either kind.
  /// </summary>
  private bool triggered = false;

  public void OnCollisionEnter2D(Collision2D collision) {
    if (checkTag(collision.gameObject)) {
      codeEventsOnEnter.invoke();
      codeEventCollisionOnEnter.invoke(collision.gameObject);
      unityEventOnEnter.Invoke();
    }
  }

  public void OnCollisionExit2D(Collision2D collision) {
    if (checkTag(collision.gameObject)) {
      codeEventsOnExit.invoke();
      codeEventCollisionOnExit.invoke(collision.gameObject);
      unityEventOnExit.Invoke();
      // For collisions the one-shot locks only after exit, so one enter and one exit both fire.
      triggered = true;
    }
  }

  public void OnTriggerExit2D(Collider2D collision) {
    if (checkTag(collision.gameObject)) {
      codeEventsOnExit.invoke();
      codeEventCollisionOnExit.invoke(collision.gameObject);
      unityEventOnExit.Invoke();
      triggered = true;
    }
  }

  public void OnTriggerEnter2D(Collider2D collision) {
    if (checkTag(collision.gameObject)) {
      codeEventsOnEnter.invoke();
      codeEventCollisionOnEnter.invoke(collision.gameObject);
      unityEventOnEnter.Invoke();
    }
  }

  private bool checkTag(GameObject collision) {
    // Here && binds before ||, so a disabled component, a spent one-shot, or a tag other than
    // tagMask each return false; for example, onlyOnce true and triggered true reject any tag.
    if (!enabled || onlyOnce && triggered || !collision.CompareTag(tagMask)) return false;
    return true;
  }
}
