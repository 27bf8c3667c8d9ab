/*
 * Builds the ads side of game start-up: it merges the configured banner screens with the ones the
 * caller passes in, produces a future offerwall and mirrors the ad SDK's banner state into a
 * reactive flag. When a promotion is configured, the constructor wires the offerwall button to
 * play the promotion video and the future is already complete. Otherwise the button is wired only
 * after the ads subsystem's future yields an offerwall. The banner flag follows the SDK only after
 * init is called; the constructor just registers a debug toggle for it.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Assets.Code.Ads.GreedyGame;
using Assets.Code.Screens.enums;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Init;
using com.beltelor.LORVARELLib.Android.Bindings.android.video;
using com.beltelor.LORVARELLib.Components.DebugConsole;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.dispose;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using Assets.Code.Configuration;

namespace Assets.Code.Init {
  public class AdsInitPart {
    readonly AdsInitPartArgs args;

    public readonly ImmutableHashSet<ScreensEnum> showBannerScreens;
    public readonly Dictionary<ScreensEnum, ShowOfferwallScreenOpts> showOfferwallScreens;
    public readonly bool alwaysRefreshBanner;

    public readonly IRxRef<bool> showNoAdsButton = RxRef.a(false);

    public readonly Future<LorvarelOfferwall> offerwallF;

    readonly IRxRef<bool> _bannerIsShowing = RxRef.a(false);
    public IRxVal<bool> bannerIsShowing => _bannerIsShowing;

    readonly IDisposableTracker tracker = new DisposableTracker();

    #region Accessors

    public OfferwallButtonPositions offerwall => args.offerwall;
    public IDelayedInitSubsystem<LORVARELAds> subsystem => args.subsystem;
    public Future<LORVARELAds> ads => subsystem.future;

    Option<GreedyGamePromotion.Init> ggPromotion => args.ggPromotion;

    #endregion

    public AdsInitPart(
      AdsInitPartArgs args, IEnumerable<ScreensEnum> additionalShowBannerScreens
    ) {
      this.args = args;
      this.alwaysRefreshBanner = args.gameConfig.general.alwaysRefreshBanner;
      // Union keeps each screen once, so a screen named both in the config and by the caller
      // appears a single time.
      this.showBannerScreens =
        args.gameConfig.general.showBannerScreens.Union(additionalShowBannerScreens);
      this.showOfferwallScreens = args.gameConfig.general.showOfferwallScreens;

      offerwallF = ggPromotion.fold(
        () => {
          // Without a promotion the offerwall comes from the ads subsystem future, so offerwallF
          // cannot complete before that subsystem does.
          var offerwallOptF = ads.map(_ads => _ads.offerwall);
          var lazyOfferwallF = offerwallOptF.extract();
          var future = lazyOfferwallF.map(ow => ow.strict);
          future.onComplete(
            lorvarelOfferwall => {
              // The button is initialised only when the offerwall's fns hold a left value;
              // otherwise this loop body never runs and the button is left untouched.
              foreach (var fn in lorvarelOfferwall.fns.leftValue)
                offerwall.button.init(fn, Option<Texture2D>.None, args.analytics);
            }
          );
          return future;
        },
        promotion => {
          // The promotion path plays a video from streaming assets instead of calling the SDK, so
          // the button can be wired at once with the promotion's texture.
          var offerwallFns = new GameHandledOfferwallFns(
            AdNetwork.GreedyGame,
            RxRef.a(true),
            () => {
              var videoPlayer = VideoPlayer.create(
                () => {
                  // The first callback sends a request to every before-watch tracker URL, and the
                  // responses are ignored.
                  foreach (var trackerUrl in promotion.trackersBeforeWatch)
                    (new WWW((string) trackerUrl)).forSideEffects();
                },
                () => {
                  // The second callback pings the on-watched trackers the same way.
                  foreach (var trackerUrl in promotion.trackersOnWatched)
                    (new WWW((string) trackerUrl)).forSideEffects();
                }
              );

              videoPlayer.playFromStreamingAssets(
                (string) promotion.fileName, promotion.onClickUrl
              );
            }
          );
          offerwall.button.init(
            offerwallFns, promotion.offerwallButtonTexture.some(), args.analytics
          );
          var lorvarelOfferwall = new LorvarelOfferwall(
            offerwallFns, new OfferwallMoreExpensiveThanBanner(true)
          );
          // Returning an already completed future lets anything waiting on offerwallF go ahead at
          // once on this path.
          return Future.successful(lorvarelOfferwall);
        }
      );

      // The toggle is registered again each time the console is shown, which lets the private
      // banner flag be flipped by hand for testing.
      DConsole.instance.onShow +=
        console => {
          console.registrarFor(nameof(AdsInitPart))
          .registerToggle(nameof(bannerIsShowing), _bannerIsShowing);
        };
    }

    /// <summary>
    /// Call this after construction; bannerIsShowing stays false until the ads future completes and
    /// this subscription starts.
    /// </summary>
    public virtual void init() {
      ads.onComplete(
        _ads => {
          // The subscription is owned by tracker, and the flag is true while the SDK reports a
          // banner (Some) and false on None.
          _ads.bannerShowing.subscribe(tracker, opt => _bannerIsShowing.value = opt.isSome);
        }
      );
    }
  }
}
