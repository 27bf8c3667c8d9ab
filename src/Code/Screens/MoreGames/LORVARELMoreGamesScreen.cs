/*
 * Shows a grid of promoted apps from a config that loads later, with one cloned tile per app, and
 * opens a detail popup when a tile is tapped. InitBase wires everything in its constructor. Tiles
 * are built only after onEnter completes a gate promise and the config future has resolved. Icon
 * downloads go through one static queue shared by every instance, with at most two running at
 * once. The nested Init wraps InitBase for each navigation: it can open one game's popup straight
 * away, and on entry it sends view tracking and an analytics event.
 */
using System;
using System.Collections.Generic;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELGame.Data;
using com.beltelor.LORVARELGame.Init;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.enums;
using Assets.Code.UI;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using com.beltelor.LORVARELLib.Components;

namespace Assets.Code.Screens.MoreGames {
  public class LORVARELMoreGamesScreen : ScreenBehaviour {
    public class InitBase : DefaultScreen {
      readonly LORVARELMoreGamesScreen backing;
      readonly LORVARELAnalytics analytics;
      readonly ControllerScrolling.Init controllerScrolling;

      /// <summary>
      /// Completed from onEnter, so tile building waits until the screen has been entered.
      /// </summary>
      readonly Promise<Unit> buildButtonsGate;
      
      readonly SocialBinding.Init social;
      readonly IDelayedInitSubsystem<TLPXPromoStatefulConfig> xpromoConfig;
      /// <summary>
      /// Some while a detail popup is open. closeSelectedGamePopup disposes it and clears this
      /// field.
      /// </summary>
      Option<SelectedGamePopup.Init> selectedGamePopup;

      public override GameObject gameObject { get { return backing.gameObject; } }
      public GameObject topBar { get { return backing.topBar; } }

      public InitBase(
        LORVARELMoreGamesScreen backing, LORVARELAnalytics analytics,
        IDelayedInitSubsystem<TLPXPromoStatefulConfig> xpromoConfig,
        com.beltelor.LORVARELLib.Reactive.IObserver<ScreenEvent> eventStream, Camera canvasCamera,
        IRxVal<ScreenPosition> mouse, IRxVal<bool> subscribedToValsaViaKids
      ) : base(ScreensEnum.MoreGames) {
        this.backing = backing;
        this.analytics = analytics;
        this.xpromoConfig = xpromoConfig;

        backing.home.onClick.subscribe(backing.gameObject, _ => eventStream.push(ScreenEventHomeClicked.instance));

        // Chain: the gate completes, then the config future resolves, then one tile is cloned
        // under the grid for each app in config order.
        Future<Unit>.async(out buildButtonsGate).flatMap<TLPXPromoStatefulConfig>(_ => xpromoConfig.future).onComplete(
          config => {
            foreach (var appStatefulSettings in config.apps) {
              var gamePlaceSpot = backing.prefabBinding.clone(parent: backing.grid);
              // The badge shows only when subscribed and the app is not installed. For example,
              // subscribed true and isInstalled false gives true.
              var showInstallBadge = subscribedToValsaViaKids.map(subscribed => subscribed && !appStatefulSettings.isInstalled);
              var button = prepareButton(config.shared, appStatefulSettings, gamePlaceSpot, showInstallBadge);

              // Ad tiles follow the subscription value as it changes: they are hidden while it is
              // true and shown again when it turns false.
              if (appStatefulSettings.gridButtonSettings.isAd)
                subscribedToValsaViaKids.subscribe(backing.gameObject, subscribed => button.gameObject.SetActive(!subscribed));
              // Taps from the grid use CLOSE_POP_UP, so back closes only the popup and stays on
              // this screen.
              button.onClick.subscribe(backing.gameObject, _ =>
                openGame(appStatefulSettings, button.gameLogo.textureFtr, BackButtonBehavior.CLOSE_POP_UP
              ));
            }
          }
        );        

        // The popup stays hidden until openGame builds it.
        backing.selectedGamePopup.gameObject.SetActive(false);

        controllerScrolling = new ControllerScrollingGameObject.Init(
          backing.controllerScrolling, canvasCamera,
          mouse, Option<CustomScrollRect>.None
        );

        social = new SocialBinding.Init(
          backing.socialButton, backing.transform, analytics
        );

        // The close button uses the same path as back. If nothing on the screen handles it, a back
        // event goes to the screen stream.
        backing.selectedGamePopup.closeButton.subscribe(
          backing.selectedGamePopup.gameObject,
          _ => { if (!handleBack()) eventStream.push(ScreenEventBackClicked.default_); }
        );
      }

      /// <summary>
      /// Static, so every screen instance shares the same limit of two downloads. Each item pairs a
      /// lazy URL with a texture future built from it.
      /// </summary>
      static readonly ASyncNAtATimeQueue<
        Tpl<LazyVal<Url>, Future<Texture2D>>, Texture2D
      > texture2dQueue = ASyncNAtATimeQueue.create(
        (Tpl<LazyVal<Url>, Future<Texture2D>> t) => {
          var (urlL, r) = t;
          // Forcing the lazy URL starts the fetch chained on it in buttonSettingToTpl. Returning r
          // lets the queue hold the slot until that texture future finishes.
          urlL.strict.forSideEffects();
          return r;
        },
        2 // Simultaneous image downloads at one time
      );
      
      public override void onEnter() {
        base.onEnter();
        controllerScrolling.setEnabled(true);
        buildButtonsGate.tryComplete(F.unit);
      }

      public override void disable() {
        controllerScrolling.setEnabled(false);
        base.disable();
      }
      
      /// <summary>
      /// Short-circuit order: the social panel first, then the popup, then the base screen. Each
      /// press closes only one layer.
      /// </summary>
      public override Boolean handleBack() =>
        social.handleBack() || closeSelectedGamePopup() || base.handleBack();

      /// <summary>
      /// Returns false when no popup is open. A popup opened with BACK_TO_HOME_SCREEN is still
      /// disposed but also returns false, so handleBack falls through to base.handleBack and leaves
      /// the screen.
      /// </summary>
      bool closeSelectedGamePopup() {
        var isClosed = selectedGamePopup.isSome;
        foreach (var popup in selectedGamePopup) {
          isClosed = popup.backBehavior == BackButtonBehavior.CLOSE_POP_UP;
          popup.Dispose();
          selectedGamePopup = selectedGamePopup.none;
        }
        return isClosed;
      }

      static Tpl<LazyVal<Url>, Future<Texture2D>> buttonSettingToTpl(
        TLPXPromoSharedConfig config, XPromoGridButtonSettings buttonSetting
      ) {
        // The URL is built only when the lazy value is forced, which happens when the queue
        // dequeues the item.
        var urlL = F.lazy(() => config.baseUrl + buttonSetting.iconUrl);
        // The fetch is chained on the lazy URL's future, so nothing downloads until the queue
        // reaches this item.
        var f = (
          urlL.asFuture().flatMap(
          url => PromoImageFetcher
            .fetch(url)
            .asNonCancellable()
            .dropError()
        ));
        return F.t(urlL, f);
      }

      public static GamePlaceBinding.Init prepareButton(
        TLPXPromoSharedConfig sharedConfig, XPromoGridButtonStatefulSettings appStatefulSettings,
        GamePlaceBinding gamePlaceSpot, IRxVal<bool> showInstallBadge
      ) {
        var tpl = buttonSettingToTpl(
          sharedConfig, appStatefulSettings.gridButtonSettings
        );
        gamePlaceSpot.gameObject.SetActive(true);
        // The tile gets the same future as the queue, so its icon appears once the queued download
        // completes.
        texture2dQueue.enqueue(tpl);
        return new GamePlaceBinding.Init(
          gamePlaceSpot, tpl._2, appStatefulSettings.gridButtonSettings.name,
          newGameRx: appStatefulSettings.isNew,
          showInstallBadge: showInstallBadge
        );
      }

      void openGame(
        XPromoGridButtonStatefulSettings buttonSetting, Future<Texture2D> iconF,
        BackButtonBehavior backBehavior
      ) {
        // Tracking pings are sent and their responses are never read.
        foreach (var trackingIconClickUrl in buttonSetting.gridButtonSettings.trackingIconClick) 
          new WWW((string) trackingIconClickUrl).forSideEffects();

        // Replaces any popup held in selectedGamePopup.
        closeSelectedGamePopup();
        selectedGamePopup = new SelectedGamePopup.Init(
          backing.selectedGamePopup, buttonSetting, iconF, backBehavior, analytics
        ).some();
      }

      public override bool backButtonEnabled { get { return false; } }

      /// <summary>
      /// Every navigation gets a fresh Init, while the built grid and popup state in this InitBase
      /// are reused.
      /// </summary>
      public Init switchTo(
        IUsableScreen switchFrom, Option<ScreenEventMoreGamesClicked.XPromoGameData> gameToOpen
      ) {
        return new Init(this, switchFrom, gameToOpen);
      }

      public class Init : ForwardedScreen<InitBase>, IScreen, IUsableScreen {
        readonly IUsableScreen switchFrom;
        readonly Option<ScreenEventMoreGamesClicked.XPromoGameData> gameToOpen;
        
        public Init(
          InitBase backing, IUsableScreen switchFrom,
          Option<ScreenEventMoreGamesClicked.XPromoGameData> gameToOpen
        ) : base(backing) {
          this.switchFrom = switchFrom;
          this.gameToOpen = gameToOpen;
          // A game passed in opens its popup at construction with BACK_TO_HOME_SCREEN, so back
          // leaves the screen instead of showing the grid.
          foreach (var data in gameToOpen)
            this.backing.openGame(data.settings, data.iconF, BackButtonBehavior.BACK_TO_HOME_SCREEN);
        }

        public override void onEnter() {
          base.onEnter();
          // View pings go out only when the full listing is shown. They also need the config to be
          // loaded already; if future.value is empty, none are sent on this entry.
          if (gameToOpen.isNone) {
            foreach (var config in backing.xpromoConfig.future.value)
              foreach (var appStatefulSettings in config.apps)
                foreach (var trackingIconViewUrl in appStatefulSettings.gridButtonSettings.trackingIconView)
                  new WWW((string) trackingIconViewUrl).forSideEffects();
          }
          // Reported on every entry, including entries that open a game directly.
          backing.analytics.report(
            new AE_XPromo_ListingOpened(
              switchFrom.analyticsScreenName(), AE_XPromo_ListingOpened.Kind.List
            )
          );
        }
      }
    }

    [SerializeField, FormerlySerializedAs("selectedGamePopup"), NotNull]
    SelectedGamePopup _selectedGamePopup;
    public SelectedGamePopup selectedGamePopup { get { return _selectedGamePopup; } }
    [SerializeField, NotNull] GamePlaceBinding prefabBinding;
    [SerializeField, NotNull] UIClickForwarder home;
    [SerializeField, NotNull] Transform grid;
    [SerializeField, NotNull] SocialBinding socialButton;
    [SerializeField, NotNull] ControllerScrollingGameObject _controllerScrolling;
    public ControllerScrollingGameObject controllerScrolling { get { return _controllerScrolling; } }

    [SerializeField, NotNull] GameObject topBar;

    /// <summary>
    /// Tells closeSelectedGamePopup whether back stops at the popup or continues to leave the
    /// screen.
    /// </summary>
    public enum BackButtonBehavior : byte {
      CLOSE_POP_UP, BACK_TO_HOME_SCREEN
    }
  }
}
