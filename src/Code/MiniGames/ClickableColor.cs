/*
 * Turns UI clicks into a stream of this component's configured color.
 */
using System;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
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

    /// <summary>
    /// Built lazily on first read and cached, so every caller shares one mapped stream.
    /// </summary>
    public IObservable<Color> colorClicked =>
      __colorClicked ?? (__colorClicked = forwarder.onClick.map(_ => color));
  }
}
