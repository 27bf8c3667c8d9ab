/*
 * Fires configured events when a 2D collision ends with an object on one of the chosen layers:
 * plain code events, then code events given the other object, then the UnityEvent. With onlyOnce
 * set, this happens at most once per component instance.
 */
using AdvancedInspector;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Functional;
using JetBrains.Annotations;
using Assets.modules.code_events.Events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace Assets.Code.Utils {
  public class UnityEventOnCollisionExit : MonoBehaviour, IMB_OnCollisionExit2D {
    [SerializeField] private LayerMask layerMask = default;
    [SerializeField] private bool onlyOnce = true;

    [SerializeField, NotNull, CreateDerived] private CodeEvent[] codeEvents = CodeEvent.empty;
    [SerializeField, NotNull, CreateDerived] private CodeEventGameObject[] codeEventCollision = CodeEventGameObject.empty;
    [FormerlySerializedAs("onTrigger"), SerializeField] private UnityEvent unityEvent = default;

    private bool triggered;

    public void OnCollisionExit2D(Collision2D collision) {
      if (!enabled) return;
      if (unityEvent == null && !codeEvents.isSet()) return;
      if (onlyOnce && triggered) return;
      var otherLayer = collision.gameObject.layer;
      // Shift binds tighter than &, so this tests bit otherLayer of the mask: layer 8 gives 256
      // and passes only if the mask has that bit set.
      if ((1 << otherLayer & layerMask) == 0) return;
      // Set before the events run and never cleared in this class, so with onlyOnce every later
      // exit stops at the check above.
      triggered = true;

      codeEvents.invoke();
      codeEventCollision.invoke(collision.gameObject);
      unityEvent?.Invoke();
    }
  }
}
