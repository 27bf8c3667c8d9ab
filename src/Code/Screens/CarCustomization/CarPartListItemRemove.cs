using System;
using com.tinylabproductions.TLPLib.Components;
using com.tinylabproductions.TLPLib.dispose;
using com.tinylabproductions.TLPLib.Extensions;
using com.tinylabproductions.TLPLib.Functional;
using com.tinylabproductions.TLPLib.Reactive;
using JetBrains.Annotations;
using Smooth.Dispose;
using UnityEngine;

namespace Assets.Code.Screens.CarCustomization {
  public class CarPartListItemRemove : CarPartListItemBase {
    [SerializeField] [NotNull] UIClickForwarder _selectButton;
    public class RefreshInit : CarPartListItemBase.RefreshInit {
      public RefreshInit(
        Disposable<CarPartListItemRemove> backingDisp,
        IRxVal<ButtonStateData> buttonState,
        Action onClick
      ) : base(backingDisp.value) {
        backingDisp.value._selectButton.onClick.subscribe(dt, _ => onClick());
        init(buttonState);
        dt.track(backingDisp);
      }
    }
  }
}
