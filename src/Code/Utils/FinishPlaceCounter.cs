/*
 * Shows the race finishing place as a sprite: init subscribes to finish events, and each event
 * picks the matching number sprite and activates the image.
 */
using Assets.Code.Models;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using Logger = com.beltelor.LORVARELLib.Logger.Log;

namespace Assets.Code.Utils {
  class FinishPlaceCounter : MonoBehaviour {
    [SerializeField] Image image;
    [SerializeField] Sprite[] numbers;

    public void init([NotNull] IObservable<FinishPlace> onRCFinished) {
      onRCFinished.subscribe(gameObject, place => {
        // Places start at 1, so place 1 uses numbers[0] and place 3 uses numbers[2].
        image.sprite = numbers[((int) place.place) - 1];
        if (Logger.d.isDebug()) Logger.d.debug($"FinishPlaceCounter finished place: [{place}]");
        image.gameObject.SetActive(true);
      });
    }
  }
}
