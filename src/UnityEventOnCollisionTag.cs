/*
 * Runs configured code events and the onCollision UnityEvent when an object tagged tagMask
 * collides with this 2D object.
 */
using JetBrains.Annotations;
using com.beltelor.LORVARELLib.Components.Interfaces;
using UnityEngine;
using AdvancedInspector;
using Assets.modules.code_events.Events;
using UnityEngine.Events;

[AdvancedInspector(true)]
public class UnityEventOnCollisionTag : MonoBehaviour, IMB_OnCollisionEnter2D {
  [SerializeField, NotNull, CreateDerived] private CodeEvent[] codeEvent = CodeEvent.empty;
  [SerializeField, NotNull, CreateDerived] private CodeEventGameObject[] codeEventCollision = CodeEventGameObject.empty;
  [SerializeField] private bool onlyOnce = true;

  [TextField(TextFieldType.Tag)]
  [SerializeField] private string tagMask;

  public UnityEvent onCollision;

  private bool triggered = false;

  public void OnCollisionEnter2D(Collision2D collision) {
    if (!enabled) return;

    // A null onCollision stops the code events too, since all three invocations wait on this
    // check.
    if (onCollision == null) return;
    if (onlyOnce && triggered) return;
    var onCollisionTag = collision.gameObject.tag;

    if (onCollisionTag != tagMask) return;

    // Set only once the enabled, onlyOnce and tag checks pass, so mismatched tags never spend the
    // one-shot.
    triggered = true;

    codeEvent.invoke();
    codeEventCollision.invoke(collision.gameObject);
    onCollision?.Invoke();
  }
}
