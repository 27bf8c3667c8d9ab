using System;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.MiniGames {
  public class ClickableColor : MonoBehaviour {
    [SerializeField, NotNull]
    private UIClickForwarder forwarder;
    [SerializeField]
    private Color _color = Color.white;
    

    public Color color => _color;

    private IObservable<Color> __colorClicked;

    public IObservable<Color> colorClicked =>
      __colorClicked ?? (__colorClicked = forwarder.onClick.map(_ => color));
  }
}
