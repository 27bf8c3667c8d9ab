using System;
using System.Collections.Immutable;
using Assets.Code.Currency;
using Assets.Code.Screens;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.enums;
using Assets.Code.Utils;
using DG.Tweening;

using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.dispose;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code.Screens.Coins {
  /// <summary>
  /// Runs the coin shop screen. Init shows the purchase dialog and turns its close button into a
  /// back event. Once the no-ads future completes, it hides the no-ads objects. After a purchase,
  /// coinsAcquired hides the dialog and shows the coin-transfer view. It scales the view in, flies
  /// coins to a target icon while the shown amount counts down, and scales the view out.
  /// animationRunning lets only one such sequence run at a time.
  /// </summary>
  public class BuyCoinsScreen : ScreenBehaviour {
    [SerializeField] private BuyCoinsDialogBinding buyCoinsDialog;
    [SerializeField] private CoinTransferWithShineBinding coinTransferWithShineBinding;
    [SerializeField] private GameObject[] noAdsObjectsToDisable;

    #region forwarded screen

    public class Init : DefaultScreen, IUsableScreen {
      private readonly BuyCoinsScreen backing;
      private readonly Audio coinCollectSound;
      /// <summary>
      /// Set when coinsAcquired starts an animation; cleared only after the closing scale tween
      /// completes.
      /// </summary>
      private bool animationRunning;

      public Init(
        BuyCoinsScreen backing, Audio coinCollectSound, IObserver<ScreenEvent> eventStream,
        Future<Unit> noAdsDisabled
      ) : base(ScreensEnum.BuyCoins) {
        this.backing = backing;
        this.coinCollectSound = coinCollectSound;

        backing.buyCoinsDialog.gameObject.SetActive(true);
        backing.buyCoinsDialog.closeButton.onClick.subscribe(
          backing.gameObject, _ => eventStream.push(ScreenEventBackClicked.default_)
        );

        noAdsDisabled.onComplete(_ => disableNoAds());
      }

      public override void onEnter() {
        base.onEnter();
        // Restores the dialog and hides the transfer view, so the screen always reopens to the
        // shop.
        backing.buyCoinsDialog.gameObject.SetActive(true);
        backing.coinTransferWithShineBinding.gameObject.SetActive(false);
      }

      /// <summary>
      /// Returns false while a coin animation plays, because coinsAcquired deactivates the dialog.
      /// </summary>
      public bool isActive => backing.buyCoinsDialog.gameObject.activeSelf;
      public ImmutableList<BuyCoinsButton> buttons => backing.buyCoinsDialog.buyCoinsButtons;

      /// <summary>
      /// The outer future completes when the box has scaled in, and the inner one when the whole
      /// transfer has finished. A second call made while an animation runs logs an error. It then
      /// returns futures that are already complete, so callers do not wait forever.
      /// </summary>
      public Future<Future<Unit>> coinsAcquired(int amount, Vector3 iconPosition) {
        if (animationRunning) {
          Log.d.error("{0}#{1}: Can't run two animations at once!".f(nameof(BuyCoinsScreen), nameof(coinsAcquired)));
          return Future.successful(Future.successful(F.unit));
        }
        animationRunning = true;

        backing.buyCoinsDialog.gameObject.SetActive(false);
        backing.coinTransferWithShineBinding.gameObject.SetActive(true);

        // The shown count starts at the purchased amount. It is then passed to
        // GameCoinsView.tweenCoins with 0 as the target.
        var currencyCurrent = RxRef.a(amount);
        var textUpdateSub = currencyCurrent.subscribe(NoOpDisposableTracker.instance, v =>
          backing.coinTransferWithShineBinding.amount.text = v.ToString()
        );

        return Future<Future<Unit>>.async(boxOpened => {
          backing.coinTransferWithShineBinding.transform
                  .DOScale(Vector3.one * .11f, 0.75f)
                  .From()
                  .OnComplete(() =>
            boxOpened.complete(Future<Unit>.async(boxClosed => {
              Duration tweenCoinsDuration = 2.seconds();
              CoinTransferAnimation.spawnNewCoins(
                amount: 15,
                duration: tweenCoinsDuration,
                audioOpt: coinCollectSound.some(),
                parent: backing.transform,
                pool: backing.coinTransferWithShineBinding.coinPool.pool,
                target: () => iconPosition
              );

              var transferAnimationF = Future.fromCoroutine(
                GameCoinsView.tweenCoins(currencyCurrent, 0, tweenCoinsDuration)
              );

              // Rotates the shine by 1 degree each frame and keeps running while the callback
              // returns true, that is, until the transfer future completes.
              ASync.EveryFrame(() => {
                backing.coinTransferWithShineBinding.spinningShine.Rotate(0,0,1);
                return !transferAnimationF.isCompleted;
              });

              transferAnimationF.onComplete(_ => {
                textUpdateSub.unsubscribe();
                backing.coinTransferWithShineBinding.transform
                        .DOScale(Vector3.zero, 0.25f)
                        .OnComplete(() => {
                  // The next call's From() scales in to the current scale. If the scale were left
                  // at zero, that tween would end at zero and the view would stay invisible.
                  backing.coinTransferWithShineBinding.transform.localScale = Vector3.one; 
                  animationRunning = false;
                  boxClosed.complete(F.unit);

                });
              });
            }))
          );
        });
      }

      private void disableNoAds() {
        foreach (var o in backing.noAdsObjectsToDisable) o.SetActive(false);
      }

      public override GameObject gameObject => backing.gameObject;
    }

    #endregion
    #region ephemeral screen

    /// <summary>
    /// Exposes an existing Init as an ephemeral screen; disposing it only runs the given action.
    /// </summary>
    public class InitEphemeral : ForwardedScreen<Init>, IEphemeralScreen {
      private readonly Action runOnDispose;

      public InitEphemeral(Init backing, Action runOnDispose) : base(backing) {
        this.runOnDispose = runOnDispose;
      }

      public void Dispose() => runOnDispose();
    }

    #endregion
  }
}
