/*
 * Shows the coin balance and animates it toward each new value. Init seeds a displayed counter
 * with the current balance and mirrors every counter change into the text. Each time the balance
 * changes, it starts a two-second per-frame tween from the displayed amount to the new target. It
 * also toggles the plus icon from its own flag and exposes the buy-coins click. All subscriptions
 * are tied to the view's game object.
 */
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Components.dispose;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using static com.beltelor.LORVARELLib.binding.Unity;
using UnityEngine.UI;

namespace Assets.Code.Currency {
  public class GameCoinsView : MonoBehaviour {
    [SerializeField] RectTransform icon;
    [SerializeField] Text currencyText;
    [SerializeField] UIClickForwarder buyCoins;
    [SerializeField] GameObject plusIcon;

    GameCoinsView() {}
    
    public class Init {
      readonly GameCoinsView backing;
      public readonly IObservable<Unit> onBuyCoinsClicked;
      public Vector3 iconPosition => backing.icon.position;
      public void setActive(bool active) => backing.gameObject.SetActive(active);

      readonly RxRef<int> currentCoinsDisplayed = new RxRef<int>(0);

      public Init(
        GameCoinsView backing, IRxVal<int> viewCoins, IRxVal<bool> showPlusIcon
      ) {
        this.backing = backing; 
        onBuyCoinsClicked = backing.buyCoins.uiClick();
        showPlusIcon.subscribe(backing.gameObject, backing.plusIcon.SetActive);
        
        // The seed is written before subscribing, so the text starts correct and a tween toward
        // the same value ends on its first frame.
        currentCoinsDisplayed.value = viewCoins.value;
        currentCoinsDisplayed
          .subscribe(backing.gameObject, val => backing.currencyText.text = val.ToString());
        viewCoins.bind(
          backing.gameObject.asDisposableTracker(), 
          targetAmount => tweenCoins(currentCoinsDisplayed, targetAmount, 2.seconds())
        );
      }
    }

    /// <summary>
    /// The tween reads its start value once. Each frame adds deltaTime divided by the duration to
    /// the progress and writes the truncated Lerp. For example, from 100 to 200 over 2 s, a 0.5 s
    /// frame gives progress 0.25 and a value of 125.
    /// </summary>
    public static com.beltelor.LORVARELLib.Concurrent.Coroutine tweenCoins(Ref<int> currentCoinsDisplayed, int targetAmount, Duration duration) {
      int coinAmountStart = currentCoinsDisplayed.value;
      float durationS = duration.seconds;
      float animationProgress = 0;
      return ASync.EveryFrame(() => {
        // Returning false ends the coroutine, which happens immediately if the displayed value
        // already equals the target.
        if (currentCoinsDisplayed.value == targetAmount) return false;
        animationProgress += Time.deltaTime / durationS;
        // Mathf.Lerp clamps progress to 1, so the value lands exactly on the target and the next
        // frame stops.
        currentCoinsDisplayed.value = (int) Mathf.Lerp(coinAmountStart, targetAmount, animationProgress);
        return true;
      });
    }
  }
}
