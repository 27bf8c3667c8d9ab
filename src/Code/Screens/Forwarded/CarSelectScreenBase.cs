/*
 * Base for the car selection screen. A nested screen state wraps the serialized carousel and
 * controller-scrolling component, and turns controller trigger input into carousel page moves.
 * Scrolling is switched on only while the screen is entered and more than one page exists. Car
 * clicks are exposed through carClick, subclasses supply createScreen, and Dispose releases every
 * tracked subscription and component.
 */
using System;
using Assets.Code.Ads.GreedyGame;
using Assets.Code.Cars.Customizable;
using Assets.Code.Configuration;
using Assets.Code.Models;
using Assets.Code.Screens.enums;
using Assets.Code.Screens.Events;
using Assets.Code.UI;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELLib.Components.ui;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.dispose;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;
using Code.Screens.Forwarded;
using com.beltelor.LORVARELGame.Components.Controller;

namespace Assets.Code.Screens.Forwarded {
  public abstract class CarSelectScreenBase : ScreenBehaviour {
    [SerializeField, NotNull] Carousel carousel;
    [SerializeField, NotNull] ControllerScrolling controllerScrolling;

    public abstract Init createScreen(
      WorldModel world, IGameSpecificConfig config, Future<LORVARELAds> adsF,
      LORVARELAnalytics analytics, Option<CarUnlocksController> carUnlocksControllerOpt,
      Camera canvasCamera, IRxVal<ScreenPosition> mouse,
      Option<Ads.GreedyGame.GreedyGamePromotion.Init> ggPromotion, IRxVal<bool> inAppPurchasesEnabled,
      CarMaterialFactory carMaterialFactory
    );

    public abstract class Init : DefaultScreen, IDisposable {
      readonly CarSelectScreenBase backing;
      protected readonly DisposableTracker tracker = new DisposableTracker();

      /// <summary>
      /// Exposed only as an observable through carClick, so outside code can subscribe but cannot
      /// push values.
      /// </summary>
      protected readonly Subject<CarsSkinModel> _carClick = new Subject<CarsSkinModel>();
      public IObservable<CarsSkinModel> carClick {
        get { return _carClick; }
      }

      protected Carousel carousel { get { return backing.carousel; } }

      /// <summary>
      /// Starts at 1, which keeps controller scrolling disabled until the page count is raised
      /// above 1.
      /// </summary>
      protected readonly IRxRef<int> pageCount = RxRef.a(1);
      readonly IRxRef<bool> enabled = RxRef.a(false);

      protected Init(CarSelectScreenBase backing, Camera canvasCamera, IRxVal<ScreenPosition> mouse) : 
        base(ScreensEnum.CarSelect) {
        this.backing = backing;

        var controllerScrollingInit = new ControllerScrolling.Init(
          backing.controllerScrolling,canvasCamera, mouse,
          (trigger, amount) => {
          // Input that arrives while the carousel is still moving is dropped rather than queued.
          if (!carousel.isMoving) {
            if (trigger == InputController.Trigger.NEGATIVE)       carousel.prevPage();
            else if (trigger == InputController.Trigger.POSITIVE) carousel.nextPage();
          }
        });

        // Recomputes whenever either value changes. For example, entered with pageCount 3 gives
        // true, while pageCount 1 or a disabled screen gives false. The tracker holds the
        // subscription so Dispose ends it.
        enabled.zip(pageCount, (_enabled, count) => _enabled && count > 1)
          .subscribe(tracker, controllerScrollingInit.setEnabled);

        tracker.track(controllerScrollingInit);
      }

      public override void onEnter() {
        base.onEnter();
        enabled.value = true;
      }

      public override void disable() {
        // Scrolling is switched off before the base disable runs.
        enabled.value = false;
        base.disable();
      }

      public void Dispose() => tracker.Dispose();
    }
  }
}
