/*
 * Builds the world selection screen, with one cloned WorldButton under the grid for each world
 * model. Clicks are forwarded through worldClick, and each button refreshes its locked state
 * whenever the screen becomes active. Controller scrolling is on only while the screen is entered
 * and the scroll rect reports that its content fits horizontally. An optional mini-games world
 * bounce animation plays on onEnter and pauses on disable. Dispose releases whatever the tracker
 * holds.
 */
using System;
using System.Collections.Immutable;
using Assets.Code.Cars.Customizable;
using static Assets.Code.Init.ScreensInitPart;
using Assets.Code.Models;
using Assets.Code.Screens.enums;
using Assets.Code.Screens.Events;
using Assets.Code.UI;
using JetBrains.Annotations;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.dispose;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using static com.beltelor.LORVARELLib.Functional.F;

namespace Assets.Code.Screens {
  public class WorldSelectScreen : ScreenBehaviour {
    [SerializeField, NotNull] private GameObject grid;
    [SerializeField, NotNull] private WorldButton button;
    [SerializeField, NotNull] private GameObject[] noAdsObjectsToDisable;
    [SerializeField, NotNull] private UIClickForwarder buyAll;
    [SerializeField, NotNull] private ControllerScrollingGameObject controllerScrolling;
    [SerializeField, NotNull] private CustomScrollRect customScrollRect;

    public class Init : DefaultScreen, IDisposable, Unlock.IHasBuyWholeGameButton {
      private readonly WorldSelectScreen backing;
      /// <summary>
      /// Empty when no creation function is supplied; otherwise it holds a tween that starts
      /// paused.
      /// </summary>
      private readonly Option<Tweener> miniGamesWorldAnimation;

      public UIClickForwarder buyAllContent => backing.buyAll;
      public bool buyAllContentActive {
        get => buyAllContent.gameObject.activeSelf;
        set => buyAllContent.gameObject.SetActive(value);
      }
      public bool buyAllContentHasPrice => false;

      private readonly Subject<WorldModel> _worldClick = new Subject<WorldModel>();
      public Observable<WorldModel> worldClick => _worldClick;
      private readonly DisposableTracker tracker = new DisposableTracker();
      public void Dispose() => tracker.Dispose();

      /// <summary>
      /// False until onEnter and reset by disable; it feeds the zipped condition below.
      /// </summary>
      private readonly IRxRef<bool> controllerScrollingEnabled = RxRef.a(false);

      public Init(
        WorldSelectScreen backing, ImmutableArray<WorldModel> worlds,
        Camera canvasCamera, IRxVal<ScreenPosition> mouse,
        Option<CreateMiniGamesWorldFn> createMiniGamesWorldFn, CarMaterialFactory carMaterialFactory
      ) : base(ScreensEnum.WorldSelect) {
        this.backing = backing;
        // Shown once purchases are possible.
        backing.buyAll.gameObject.SetActive(false);

        var controllerScrollingBinding = new ControllerScrollingGameObject.Init(
          backing.controllerScrolling, canvasCamera, mouse, some(backing.customScrollRect)
        );
        // and2 enables the binding only when both values are true; for example, an entered screen
        // whose content does not fit horizontally keeps controller scrolling off.
        controllerScrollingEnabled.zip(
          backing.customScrollRect.contentFitsHorizontal, F.and2
        ).subscribe(tracker, controllerScrollingBinding.setEnabled);
        // Tracked so that Dispose also disposes the scrolling binding, not only the subscription.
        tracker.track(controllerScrollingBinding);

        miniGamesWorldAnimation = createMiniGamesWorldFn.map(fn =>
          WorldButton.Init.createWorldBounceAnimation(
            fn(backing.grid.transform)._1.innerElement
          ).Pause()
        );

        for (var i = 0; i < worlds.Length; i++) {
          var worldButton = Object.Instantiate(backing.button, backing.grid.transform, false);
          worldButton.gameObject.SetActive(true);

          // This local is fresh in each iteration, so each click lambda pushes its own world
          // rather than a shared loop value.
          var currentWorld = worlds[i];
          // Numbers are 1-based, so the first world is shown as 1.
          var worldButtonBinding = new WorldButton.Init(
            worldButton, currentWorld, i + 1, carMaterialFactory
          );
          // Both subscriptions are tied to the backing GameObject's lifetime rather than to the
          // tracker.
          worldButtonBinding.onClick.subscribe(
            backing.gameObject, _ => _worldClick.push(currentWorld)
          );
          // Runs on every activation, so lock state reflects purchases or progress made while the
          // screen was away.
          onBecomeActiveObs.subscribe(backing.gameObject, _ => worldButtonBinding.updateLocked());
        }

        // The template is hidden only after all clones exist, and each clone is activated
        // explicitly when it is created.
        backing.button.gameObject.SetActive(false);
      }

      public override void onEnter() {
        base.onEnter();

        controllerScrollingEnabled.value = true;
        miniGamesWorldAnimation.voreach(_ => _.Play());
      }

      public override void disable() {
        // The flag is cleared and the animation paused before base.disable runs.
        controllerScrollingEnabled.value = false;
        miniGamesWorldAnimation.voreach(_ => _.Pause());

        base.disable();
      }

      /// <summary>
      /// Unlike ItemUnlockScreen, this only hides objects and enables none.
      /// </summary>
      public void disableNoAds() {
        foreach (var g in backing.noAdsObjectsToDisable) g.SetActive(false);
      }

      public override GameObject gameObject => backing.gameObject;
    }
  }
}
