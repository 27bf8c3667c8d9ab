// Stand-in for the maker's library (com.beltelor.LORVARELLib.Components.Swiping): reports horizontal and vertical swipes made on a UI object.
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using UnityEngine.EventSystems;

namespace com.beltelor.LORVARELLib.Components.Swiping {
  public enum SwipeDirection : byte { Left, Right, Up, Down }

  public class SwipeMonoBehaviour : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
    // Shortest movement, in screen pixels, that counts as a swipe.
    [SerializeField] float minDistance = 50;
    readonly Subject<SwipeDirection> _swipe = new Subject<SwipeDirection>();
    public IObservable<SwipeDirection> swipe => _swipe;
    Vector2 downPosition;

    public void OnPointerDown(PointerEventData eventData) => downPosition = eventData.position;

    public void OnPointerUp(PointerEventData eventData) {
      var d = eventData.position - downPosition;
      if (d.magnitude < minDistance) return;
      _swipe.push(
        Mathf.Abs(d.x) >= Mathf.Abs(d.y)
          ? (d.x < 0 ? SwipeDirection.Left : SwipeDirection.Right)
          : (d.y < 0 ? SwipeDirection.Down : SwipeDirection.Up)
      );
    }
  }
}
