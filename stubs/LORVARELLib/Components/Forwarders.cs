// Stand-in for the maker's library (com.beltelor.LORVARELLib.Components): components that publish UI pointer events as observables.
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace com.beltelor.LORVARELLib.Components {
  public class UIClickForwarder : MonoBehaviour, IPointerClickHandler {
    readonly Subject<Unit> _onClick = new Subject<Unit>();
    public IObservable<Unit> onClick => _onClick;
    public void OnPointerClick(PointerEventData eventData) => _onClick.push(F.unit);
  }

  public class UIDownUpForwarder : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
    readonly Subject<Unit> _onDown = new Subject<Unit>(), _onUp = new Subject<Unit>();
    public IObservable<Unit> onDown => _onDown;
    public IObservable<Unit> onUp => _onUp;
    public bool isDown { get; private set; }
    public void OnPointerDown(PointerEventData eventData) { isDown = true; _onDown.push(F.unit); }
    public void OnPointerUp(PointerEventData eventData) { isDown = false; _onUp.push(F.unit); }
  }

  // While a pointer is held on it: isHeldDown holds the pointer's screen position and
  // onHoldEveryFrame publishes it each frame.
  public class UIHoldForwarder : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler {
    readonly IRxRef<Option<Vector2>> _isHeldDown = RxRef.a(F.none<Vector2>());
    readonly Subject<Vector2> _onHoldEveryFrame = new Subject<Vector2>();
    public IRxVal<Option<Vector2>> isHeldDown => _isHeldDown;
    public IObservable<Vector2> onHoldEveryFrame => _onHoldEveryFrame;
    public void OnPointerDown(PointerEventData eventData) => _isHeldDown.value = F.some(eventData.position);
    public void OnDrag(PointerEventData eventData) => _isHeldDown.value = F.some(eventData.position);
    public void OnPointerUp(PointerEventData eventData) => _isHeldDown.value = F.none<Vector2>();
    void OnDisable() => _isHeldDown.value = F.none<Vector2>();
    void Update() { foreach (var p in _isHeldDown.value) _onHoldEveryFrame.push(p); }
  }

  // A graphic that draws nothing but still receives pointer events.
  public class InvisibleUIClickEventsReceiver : Graphic { }
}

namespace com.beltelor.LORVARELLib.Extensions {
  public static class UIClickForwarderExts {
    public static IObservable<Unit> uiClick(this GameObject go) {
      var f = go.GetComponent<Components.UIClickForwarder>();
      return (f ? f : go.AddComponent<Components.UIClickForwarder>()).onClick;
    }
    public static IObservable<Unit> uiClick(this Component c) => c.gameObject.uiClick();
  }
}

namespace com.beltelor.LORVARELLib.Components {
  // A pressable UI zone: a down/up forwarder placed in the scene.
  public class UIDownUp : UIDownUpForwarder { }

  // The field may only point at a prefab asset, not at an object in the scene.
  [System.AttributeUsage(System.AttributeTargets.Field)]
  public class DontAllowSceneObjectAttribute : System.Attribute { }
}
