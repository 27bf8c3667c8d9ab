// Stand-in for the maker's library (com.beltelor.LORVARELLib.Components.ui): a carousel that lays its pages side by side and slides between them.
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Components.Swiping;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Components.ui {
  public interface ICarouselItem {
    GameObject gameObject { get; }
  }

  public readonly struct CarouselGameObject : ICarouselItem {
    public GameObject gameObject { get; }
    public CarouselGameObject(GameObject gameObject) { this.gameObject = gameObject; }
    public static implicit operator CarouselGameObject(GameObject go) => new CarouselGameObject(go);
  }

  public class Carousel : Carousel<CarouselGameObject> { }

  public class Carousel<A> : MonoBehaviour where A : ICarouselItem {
    public float SpaceBetweenSelectedAndAdjacentPages = 1000, SpaceBetweenOtherPages = 1000;
    public float SelectedPageItemsScale = 1, AdjacentToSelectedPageItemsScale = 1, OtherPagesItemsScale = 1;
    [SerializeField] float moveSpeed = 10;
    public bool wrapCarouselAround;
    // Elements farther than this from the centre are deactivated.
    public Option<float> disableDistantElements = F.none<float>();

    readonly List<A> elements = new List<A>();
    readonly IRxRef<int> _page = RxRef.a(0);
    readonly IRxRef<Option<A>> _currentElement = RxRef.a(F.none<A>());
    readonly Subject<Unit> _movementComplete = new Subject<Unit>();
    // Position in pages; slides towards page every frame (the short way round when wrapping).
    float position;

    public IRxVal<int> page => _page;
    public IRxVal<Option<A>> currentElement => _currentElement;
    public IObservable<Unit> movementComplete => _movementComplete;
    public int elementsCount => elements.Count;
    public bool isMoving { get; private set; }

    public void editElements(System.Act<List<A>> edit, bool updateNow = true) {
      edit(elements);
      foreach (var e in elements) if (e.gameObject) e.gameObject.transform.SetParent(transform, false);
      setPage(_page.value);
      if (updateNow) forceUpdate();
    }

    public void nextPage() => setPageAnimated(_page.value + 1);
    public void prevPage() => setPageAnimated(_page.value - 1);

    public void setPageAnimated(int index) {
      setPage(index);
      isMoving = Mathf.Abs(wrappedDelta(_page.value - position)) > 0.001f;
    }

    public void setPageInstantly(int index) {
      setPage(index);
      position = _page.value;
      isMoving = false;
      forceUpdate();
    }

    public void handleCarouselSwipe(SwipeDirection direction) {
      if (direction == SwipeDirection.Left) nextPage();
      else if (direction == SwipeDirection.Right) prevPage();
    }

    void setPage(int index) {
      var n = elements.Count;
      _page.value = n == 0 ? 0 : wrapCarouselAround ? ((index % n) + n) % n : Mathf.Clamp(index, 0, n - 1);
      _currentElement.value = n == 0 ? F.none<A>() : F.some(elements[_page.value]);
    }

    float wrappedDelta(float d) {
      if (!wrapCarouselAround || elements.Count == 0) return d;
      var n = elements.Count;
      d %= n;
      if (d > n / 2f) d -= n; else if (d < -n / 2f) d += n;
      return d;
    }

    void Update() {
      if (!isMoving) return;
      var d = wrappedDelta(_page.value - position);
      if (Mathf.Abs(d) < 0.001f) {
        position = _page.value;
        isMoving = false;
        forceUpdate();
        _movementComplete.push(F.unit);
        return;
      }
      position += d * Mathf.Clamp01(Time.deltaTime * moveSpeed);
      forceUpdate();
    }

    // Places every element for the current position.
    public void forceUpdate() {
      for (var i = 0; i < elements.Count; i++) {
        var go = elements[i].gameObject;
        if (!go) continue;
        var d = wrappedDelta(i - position);
        var a = Mathf.Abs(d);
        var x = Mathf.Sign(d) * (a <= 1 ? a * SpaceBetweenSelectedAndAdjacentPages
          : SpaceBetweenSelectedAndAdjacentPages + (a - 1) * SpaceBetweenOtherPages);
        var scale = a <= 1
          ? Mathf.Lerp(SelectedPageItemsScale, AdjacentToSelectedPageItemsScale, a)
          : Mathf.Lerp(AdjacentToSelectedPageItemsScale, OtherPagesItemsScale, a - 1);
        go.transform.localPosition = new Vector3(x, 0, 0);
        go.transform.localScale = Vector3.one * scale;
        foreach (var max in disableDistantElements) go.SetActive(Mathf.Abs(x) <= max);
      }
    }
  }

  // Scales its target down while pressed.
  public class UIDownScale : MonoBehaviour, UnityEngine.EventSystems.IPointerDownHandler, UnityEngine.EventSystems.IPointerUpHandler {
    [Header("Optional, default to this.transform")]
    public Transform target;
    public float scale = 0.9f;
    Vector3 originalScale = Vector3.one;

    public virtual Vector3 targetLocalScale {
      get => target.localScale;
      set => target.localScale = value;
    }

    public void Awake() {
      if (!target) target = transform;
      originalScale = target.localScale;
    }

    public void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData) => pointerDown();
    public void OnPointerUp(UnityEngine.EventSystems.PointerEventData eventData) => pointerUp();
    public void pointerDown() => targetLocalScale = originalScale * scale;
    public void pointerUp() {
      targetLocalScale = originalScale;
      onPointerUp();
    }
    public virtual void onPointerUp() { }
  }
}
