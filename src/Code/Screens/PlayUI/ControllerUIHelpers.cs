using System.Collections.Generic;
using com.beltelor.TLPGame.Components.Controller;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens.PlayUI {
  public static class ControllerUIHelpers {
    // Images are enabled only while isEnabled is true
    // and a controller is connected.
    public static ISubscription enableImages(GameObject tracker, IRxVal<bool> isEnabled, IEnumerable<Image> images) {
      return isEnabled.zip(ControllerIsConnected.isConnected, F.and2).subscribe(tracker, enabled => {
        foreach (var image in images) {
          image.enabled = enabled;
        }
      });
    }
  }
}
