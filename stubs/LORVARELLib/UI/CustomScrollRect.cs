// Stand-in for the maker's library: CustomScrollRect, a ScrollRect that tells whether its content fits the view.
using com.beltelor.LORVARELLib.Reactive;

namespace UnityEngine.UI {
  public class CustomScrollRect : ScrollRect {
    readonly IRxRef<bool> _contentFitsHorizontal = RxRef.a(true);
    public IRxVal<bool> contentFitsHorizontal => _contentFitsHorizontal;

    void Update() {
      var view = viewport ? viewport : (RectTransform) transform;
      if (content) _contentFitsHorizontal.value = content.rect.width <= view.rect.width;
    }
  }
}
