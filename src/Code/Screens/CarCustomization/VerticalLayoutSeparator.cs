/*
 * Text separator row for the vertical layout. Init writes the label into the backing Text and
 * exposes its RectTransform to the layout. Disposing Init disposes the wrapped backing.
 */
using com.beltelor.LORVARELLib.Components.ui;
using JetBrains.Annotations;
using Smooth.Dispose;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens.CarCustomization {
  public class VerticalLayoutSeparator : MonoBehaviour {
    [SerializeField] [NotNull] RectTransform baseTransform;
    [SerializeField] [NotNull] Text text;

    public class Init : System.IDisposable, DynamicVerticalLayout.IElementView {
      readonly Disposable<VerticalLayoutSeparator> backing;

      public Init(Disposable<VerticalLayoutSeparator> backing, string text) {
        this.backing = backing;
        backing.value.text.text = text;
      }

      public void Dispose() {
        backing.Dispose();
      }

      public RectTransform rectTransform => backing.value.baseTransform;
    }
  }
}
