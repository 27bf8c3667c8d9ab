using System.Collections.Generic;
using com.beltelor.LORVARELGame.Components.Controller;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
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
