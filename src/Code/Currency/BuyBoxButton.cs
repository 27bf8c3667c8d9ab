/*
 * Drives the visuals of a box-purchase button from reactive state. Init captures the button's
 * transform, click stream and disposal tracker, then combines an activity flag, the coin balance
 * and the free-box count. On every combined change it works out whether a box can be obtained and
 * sets the game object's visibility, the gray rotation, the enabled-box animations, the glitter,
 * the free label and the color or gray box to match. The subscription is tied to the button's game
 * object.
 */
using DG.Tweening;
using JetBrains.Annotations;
using com.beltelor.LORVARELLib.Components.dispose;
using com.beltelor.LORVARELLib.dispose;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine.UI;

namespace Assets.Code.Currency {
  public class BuyBoxButton : UnityEngine.MonoBehaviour {
    [UnityEngine.SerializeField, NotNull] DOTweenAnimation grayBoxRotateAnimation;
    [UnityEngine.SerializeField, NotNull] DOTweenAnimation[] enabledBoxAnimations;
    [UnityEngine.SerializeField, NotNull] UnityEngine.ParticleSystem glitter;
    [UnityEngine.SerializeField, NotNull] UnityEngine.GameObject colorBox;
    [UnityEngine.SerializeField, NotNull] UnityEngine.GameObject grayBox;
    [UnityEngine.SerializeField, NotNull] Text freeText;

    BuyBoxButton() {}

    public class Init {
      public readonly UnityEngine.Transform transform;
      public readonly IObservable<Unit> uiClick;
      public readonly IRxRef<bool> isActive;
      public readonly IDisposableTracker tracker;

      public Init(
        BuyBoxButton backing, IRxVal<int> coins, int lotteryBoxPrice, 
        IRxVal<int> freeBoxes
      ) {
        // Starts false, so callers show the button by setting this ref to true.
        isActive = RxRef.a(false);

        transform = backing.transform;
        uiClick = backing.gameObject.uiClick();
        tracker = backing.gameObject.asDisposableTracker();

        isActive.zip(coins, freeBoxes, F.t).subscribe(
          backing.gameObject, tpl => {
            var (active, c, boxes) = tpl;
            var freeBoxesAvailable = boxes > 0;
            // A box is obtainable when coins reach the price or any free box remains. For example,
            // with price 100, 80 coins and 1 free box, the result is true.
            var enoughCoinsOrBoxAvailable = c >= lotteryBoxPrice || freeBoxesAvailable;
            backing.gameObject.SetActive(active);

            // The gray box rotates only while the button is shown but nothing can be bought; in
            // every other state it is paused.
            if (active && !enoughCoinsOrBoxAvailable)
              backing.grayBoxRotateAnimation.DOPlay();
            else
              backing.grayBoxRotateAnimation.DOPause();

            foreach (DOTweenAnimation anim in backing.enabledBoxAnimations) {
              // Each enabled animation restarts from the start on every emission that is active
              // and affordable, not only when the state first turns affordable.
              if (active & enoughCoinsOrBoxAvailable) anim.DORestart();
              else                                    anim.DOPause();
            }

            // The free label follows the free-box count alone, so it can show even when coins by
            // themselves would cover the price.
            backing.freeText.gameObject.SetActive(freeBoxesAvailable);
            backing.glitter.gameObject.SetActive(enoughCoinsOrBoxAvailable);
            backing.colorBox.SetActive(enoughCoinsOrBoxAvailable);
            backing.grayBox.SetActive(!enoughCoinsOrBoxAvailable);
          }
        );
      }
    }
  }
}
