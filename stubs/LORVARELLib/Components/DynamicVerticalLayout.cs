// Stand-in for the maker's library (com.beltelor.LORVARELLib.Components.ui): a scrolling layout that places elements in rows, top to bottom, filling each row left to right.
using System;
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;
using UnityEngine.UI;

namespace com.beltelor.LORVARELLib.Components.ui {
  public class DynamicVerticalLayout : MonoBehaviour {
    [SerializeField] ScrollRect _scrollRect;
    [SerializeField] RectTransform _maskRect;
    public ScrollRect scrollRect => _scrollRect;
    public RectTransform maskRect => _maskRect;

    public interface IElementData {
      float height { get; }
      // Part of the row's width.
      Percentage width { get; }
      Option<IElementWithViewData> asElementWithView { get; }
    }

    public interface IElementWithViewData : IElementData {
      IElementView createItem(Transform parent);
    }

    public interface IElementView : IDisposable {
      RectTransform rectTransform { get; }
    }

    // Takes up room and shows nothing.
    public class EmptyElement : IElementData {
      public float height { get; }
      public Percentage width { get; }
      public EmptyElement(float height, Percentage width) { this.height = height; this.width = width; }
      public Option<IElementWithViewData> asElementWithView => F.none<IElementWithViewData>();
    }

    // Creates the views of the elements in the layout's content; disposing removes them.
    public class Init : IDisposable {
      readonly List<IElementView> views = new List<IElementView>();

      public Init(DynamicVerticalLayout backing, IEnumerable<IElementData> elements) {
        var content = backing._scrollRect.content;
        var rowWidth = content.rect.width;
        float x = 0, y = 0, rowHeight = 0;
        var placed = new List<(IElementWithViewData, Vector2)>();
        foreach (var e in elements) {
          var w = e.width.value * rowWidth;
          if (x > 0 && x + w > rowWidth + 0.01f) { y += rowHeight; x = 0; rowHeight = 0; }
          foreach (var withView in e.asElementWithView) placed.Add((withView, new Vector2(x + w / 2, -(y + e.height / 2))));
          x += w;
          rowHeight = Math.Max(rowHeight, e.height);
        }
        // The content is sized first, so that the elements keep their places from its top.
        content.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, y + rowHeight);
        foreach (var (withView, pos) in placed) {
          var view = withView.createItem(content);
          var rt = view.rectTransform;
          rt.anchorMin = rt.anchorMax = new Vector2(0, 1);
          rt.pivot = new Vector2(0.5f, 0.5f);
          rt.anchoredPosition = pos;
          views.Add(view);
        }
      }

      public void Dispose() {
        foreach (var v in views) v.Dispose();
        views.Clear();
      }
    }
  }
}
