/*
 * Drives a car-select screen that shows the player's playable cars as pages of buttons in a
 * swipeable carousel, with a car-unlock page appended last when there is a car left to unlock. The
 * nested Init does the setup, subscribes arrows, pagination and swipes to the carousel, and
 * rebuilds all pages through PageInstantiator on every enter. Selection is saved per world in a
 * player preference. A shared turnOffControls flag blocks input while a darkened overlay is shown.
 * Unlocking a car appends its button, raises it above the overlay, scrolls to it and scales it in,
 * and restores its sorting only after the overlay has faded out.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using AdvancedInspector;
using Assets.Code.Ads.GreedyGame;
using Assets.Code.Cars.Customizable;
using Assets.Code.Configuration;
using Assets.Code.Models;
using Assets.Code.Utils;
using Assets.modules.legacy_block_bar;
using unity_setting_handles;
using Code.Screens.Forwarded;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Components.animations;
using com.beltelor.LORVARELLib.Components.Swiping;
using com.beltelor.LORVARELLib.Components.ui;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.dispose;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Pools;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.Utilities;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Analytics;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Assets.Code.Screens.Forwarded {
  public class CarSelectScreen : CarSelectScreenBase {
    const string
      GROUP_DARKEN_BACKGROUND = "Darken Background";

#pragma warning disable 649
    [SerializeField, NotNull, FormerlySerializedAs("grid")] GameObject gridPrefab;
    [NotNull, FormerlySerializedAs("button"), SerializeField] CarButton buttonPrefab;
    [SerializeField, NotNull] UIClickForwarder nextButton;
    [SerializeField, NotNull] UIClickForwarder prevButton;
    [SerializeField, NotNull] BlockBar pagination;
    [SerializeField, NotNull] Cars.CarUnlockBinding carUnlockPrefab;
    [SerializeField, NotNull] ParticleSystem carGreenTextParticlePrefab;
    [SerializeField, NotNull] ParticleSystem carScaleOutParticlePrefab;

    [SerializeField, NotNull, Group(GROUP_DARKEN_BACKGROUND)]
    Image darkenBackground;

    [SerializeField, Group(GROUP_DARKEN_BACKGROUND)]
    float darkenBackgroundTweenDurationS;

    [SerializeField, Group(GROUP_DARKEN_BACKGROUND)]
    Ease darkenBackgroundEase, lightenBackgroundEase;

    [SerializeField, Group(GROUP_DARKEN_BACKGROUND), NotNull]
    Canvas darkenBackgroundCanvas;

    [SerializeField, NotNull]
    Canvas leftArrow;

    [SerializeField, NotNull]
    Canvas rightArrow;

    [SerializeField, NotNull]
    SwipeMonoBehaviour swipe;
#pragma warning restore 649

    /// <summary>
    /// Cars are drawn at double scale when each page holds one car, and at normal scale otherwise.
    /// </summary>
    static Vector3 carButtonSize(int itemsPerPage) => Vector3.one * (itemsPerPage == 1 ? 2 : 1);

    /// <summary>
    /// The cast of config throws for any other config type, and getOrThrow fails when no unlock
    /// controller is given, so this screen can't be built without both.
    /// </summary>
    public override CarSelectScreenBase.Init createScreen(WorldModel world, IGameSpecificConfig config, Future<LORVARELAds> adsF, 
        LORVARELAnalytics analytics, Option<CarUnlocksController> carUnlocksControllerOpt,
        Camera canvasCamera, IRxVal<ScreenPosition> mouse, Option<GreedyGamePromotion.Init> ggPromotion,
        IRxVal<bool> inAppPurchasesEnabled, CarMaterialFactory carMaterialFactory
    ) => new Init(
        this, world, (FKRsGameConfig) config, adsF, analytics,
        carUnlocksControllerOpt.getOrThrow($"{nameof(carUnlocksControllerOpt)} needs to be some for {nameof(CarSelectScreen)}. Yay shitty design!"),
        canvasCamera, mouse, ggPromotion, inAppPurchasesEnabled, carMaterialFactory
    );

    public class Init : CarSelectScreenBase.Init {
      /// <summary>
      /// Mirrors the inverse of turnOffControls, and swipes are dropped while it is false.
      /// </summary>
      bool movementEnabled;
      readonly CarSelectScreen backing;
      readonly WorldModel world;
      readonly FKRsGameConfig config;
      readonly int itemsPerPage;
      /// <summary>
      /// Unique id of the last selected car, stored under a key that includes the world's binding
      /// prefix.
      /// </summary>
      readonly PrefVal<string> lastUniqueId;
      readonly PageInstantiator pageInstantiator;
      /// <summary>
      /// Fires once each time the lighten tween finishes and the overlay is hidden again.
      /// </summary>
      readonly Observable<Unit> onDarkenFadeOut;
      /// <summary>
      /// Cars in carousel order; an index here matches the same index in pageInstantiator.buttons.
      /// </summary>
      ImmutableArray<CarsSkinModel> cars;

      readonly IRxRef<bool>
        turnOffControls = RxRef.a(false),
        darkenBackgroundActive = RxRef.a(false);
      /// <summary>
      /// Set on leave when the unlock page (the last carousel element) was showing, so initPages
      /// can reopen on it.
      /// </summary>
      bool whenLeavingScreenWasOnCarUnlockPage;
      public readonly WorldCarUnlocksController carUnlocksData;

      BlockBar pagination => backing.pagination;
      public override GameObject gameObject => backing.gameObject;

      public Init(
        CarSelectScreen backing, WorldModel world, FKRsGameConfig config,
        Future<LORVARELAds> adsF, LORVARELAnalytics analytics, CarUnlocksController carUnlocksController,
        Camera canvasCamera, IRxVal<ScreenPosition> mouse,
        Option<GreedyGamePromotion.Init> ggPromotion, IRxVal<bool> inAppPurchasesEnabled, CarMaterialFactory carMaterialFactory
      ) : base(backing, canvasCamera, mouse) {
        this.backing = backing;
        this.world = world;
        this.config = config;
        // Starts hidden and fully transparent, so the first darken tween fades in from zero alpha.
        backing.darkenBackground.gameObject.SetActive(false);
        backing.darkenBackground.color = backing.darkenBackground.color.withAlpha(0);
        itemsPerPage = config.carSelectCfg.itemsPerPage.toIntClamped();
        lastUniqueId = PrefVal.player.str($"lastCarSku|{world.binding.prefix}");
        var buttonPool = GameObjectPool.a(
          GameObjectPool.Init<CarButton>.withReparenting(
            "Car button pool",
            () => Object.Instantiate(backing.buttonPrefab),
            parent: backing.transform
          )
        );
        var gridPool = GameObjectPool.a(
          GameObjectPool.Init<GameObject>.withReparenting(
            "Grid pool",
            () => Object.Instantiate(backing.gridPrefab),
            parent: backing.transform
          )
        );
        // Chosen unlockable car for this world, saved as an optional string; a value that fails to
        // deserialize reads back as None.
        var customizedUnlockableCar = PrefVal.player.custom(
          $"carToUnlockForWorld|{world.name}", Option<string>.None, 
          SerializedRW.opt(SerializedRW.str), true, PrefVal.OnDeserializeFailure.ReturnDefault
        );
        // Parented to the carousel so it can be added as the carousel's last element.
        var carUnlockBinding = Object.Instantiate(backing.carUnlockPrefab, carousel.transform, false);
        carUnlocksData = new WorldCarUnlocksController(
          world.carsSkinModelsWithoutDefaultCars.ToImmutableArray(),
          customizedUnlockableCar,
          carUnlockBinding,
          adsF, this.analyticsScreenName(), unlockedNewCar, analytics, carUnlocksController,
          ggPromotion.map(promo => new GreedyGameCarSelectData(promo, backing.transform)), inAppPurchasesEnabled, carMaterialFactory
        );
        track(carUnlocksData);

        pageInstantiator = new PageInstantiator(
          itemsPerPage, gridPool, buttonPool, carousel.transform, buttonClicked, carUnlocksData, carMaterialFactory
        );

        // Arrow presses are ignored while controls are locked by the overlay or an unlock
        // animation.
        backing.prevButton.onClick.subscribe(tracker, _ => {
          if (!turnOffControls.value)
            carousel.prevPage();
        });
        backing.nextButton.onClick.subscribe(tracker, _ => {
          if (!turnOffControls.value)
            carousel.nextPage();
        });
        // Pagination numbers are 1-based and carousel pages 0-based: clicking block 3 moves to
        // page 2.
        backing.pagination.click.subscribe(tracker, number => carousel.setPageAnimated(number - 1));
        carousel.page.subscribe(tracker, index => {
          backing.pagination.activeActions = index + 1;
          onPageChange(index);
        });
        turnOffControls.subscribe(tracker, animating => movementEnabled = !animating);

        var darkenFadeOut = new Subject<Unit>();
        onDarkenFadeOut = darkenFadeOut;
        // The overlay shows when either the screen's own flag or the unlock controller's animation
        // is active. Going active locks controls, tweens to 70% black and drops the arrow canvases
        // to order 0 so the overlay covers them. Going inactive only runs when the overlay is
        // visible, and the unlock, hiding and arrow restore wait for the fade-out to complete.
        darkenBackgroundActive.zip(carUnlocksData.isUnlockAnimating, F.or2).subscribe(tracker, active => {
          if (active) {
            backing.darkenBackground.gameObject.SetActive(true);
            turnOffControls.value = true;
            tracker.track(
              backing.darkenBackground.DOColor(Color.black.withAlpha(0.7f), backing.darkenBackgroundTweenDurationS)
              .SetEase(backing.darkenBackgroundEase)
              .toDisposable()
            );
            backing.leftArrow.sortingOrder = backing.rightArrow.sortingOrder = 0;
          }
          else if (backing.darkenBackground.gameObject.activeInHierarchy) {
            tracker.track(
              backing.darkenBackground.DOColor(Color.black.withAlpha(0), backing.darkenBackgroundTweenDurationS)
              .SetEase(backing.lightenBackgroundEase)
              .OnComplete(() => {
                turnOffControls.value = false;
                backing.darkenBackground.gameObject.SetActive(false);
                backing.leftArrow.sortingOrder = backing.rightArrow.sortingOrder = 2;
                darkenFadeOut.push(F.unit);
              })
              .toDisposable()
            );
          }
        });

        // The overlay canvas starts at the back order until an unlock raises it.
        darkenBackgroundCanvasChangeSortingOrder(false);

        // With fewer than two pages the arrows are disabled; pagination is hidden below two pages
        // or above ten.
        if (pagination) {
          pageCount.subscribe(tracker, count => {
            backing.leftArrow.enabled = count >= 2;
            backing.rightArrow.enabled = count >= 2;
            pagination.maxActions = (uint) count;
            pagination.gameObject.SetActive(!(count > 10 || count < 2));
          });
        }


        // Swipes only reach the carousel while movement is enabled.
        backing.swipe.swipe
          .filter(_ => movementEnabled)
          .subscribe(tracker, carousel.handleCarouselSwipe);
      }

      /// <summary>
      /// Order 200 puts the overlay above normal content, while the unlocked button's canvas (202)
      /// and green text (400) still draw over it.
      /// </summary>
      void darkenBackgroundCanvasChangeSortingOrder(bool setToFront) {
        backing.darkenBackgroundCanvas.sortingOrder = setToFront ? 200 : 1;
      }

      void onPageChange(int page) {
        refreshVisibleCars(page);
      }

      /// <summary>
      /// Appends the new car and its button, lifts the button above the overlay, rebuilds the
      /// carousel pages and scrolls to the car. The scale-in tween is created paused and only
      /// starts once the carousel has stopped moving.
      /// </summary>
      void unlockedNewCar(CarsSkinModel newCar) {
        cars = cars.Add(newCar);
        var button = pageInstantiator.addNewCar(newCar);
        button.layerOffsetRef.value = new CarSpritesDisplay.LayerOffset(SortingLayers.Foreground, 300);
        var fadeOutParticles = Object.Instantiate(backing.carScaleOutParticlePrefab, button.transform, false);
        button.buttonCanvas.overrideSorting = true;
        // Previous sorting values are kept so the button can be put back once the overlay has
        // faded out.
        var greenTextSortingOrderPrev = button.greenTextCanvas.sortingOrder;
        var buttonSortingOrderPrev = button.buttonCanvas.sortingOrder;
        var greenTextSortingLayerPrev = button.greenTextCanvas.sortingLayerID;
        var buttonSortingLayerPrev = button.buttonCanvas.sortingLayerID;
        button.buttonCanvas.sortingLayerID = (int) SortingLayers.Foreground;
        button.greenTextCanvas.sortingLayerID = (int) SortingLayers.Foreground;
        button.greenTextCanvas.sortingOrder = 400;
        button.buttonCanvas.sortingOrder = 202;
        button.showCarSprite.value = true;

        var newCarPage = commitCarouselPages();
        darkenBackgroundActive.value = true;
        // The sinusoid scale animation is turned off during the scale-in so both don't drive
        // localScale at once.
        var animation = button.gameObject.GetComponentSafe<SinusoidScale>();
        foreach (var anim in animation)
          anim.enabled = false;

        button.gameObject.transform.localScale = Vector3.zero;
        // Scales from zero to the grid's button size over one second; on completion it restarts
        // the idle animation, starts fading the overlay out and plays the green-text burst.
        var tween = button.gameObject.transform.DOScale(carButtonSize(itemsPerPage), 1).OnComplete(() => {
          foreach (var anim in animation)
            anim.enabled = true;

          darkenBackgroundActive.value = false;

          var greenTextBurst = Object.Instantiate(
            backing.carGreenTextParticlePrefab, button.greenTextBackground.transform, false
          );
          greenTextBurst.transform.localPosition = Vector3.zero;
          // The burst object is destroyed five seconds after its particle duration.
          Object.Destroy(greenTextBurst.gameObject, greenTextBurst.main.duration + 5);

          // Sorting is restored only after the fade-out, so the button never drops behind a
          // still-visible overlay.
          onDarkenFadeOut.subscribeForOneEvent(tracker, _ => {
            darkenBackgroundCanvasChangeSortingOrder(false);
            button.layerOffsetRef.value = new CarSpritesDisplay.LayerOffset(SortingLayers.Car, 0);
            button.buttonCanvas.sortingLayerID = buttonSortingLayerPrev;
            button.greenTextCanvas.sortingLayerID = greenTextSortingLayerPrev;
            button.buttonCanvas.sortingOrder = buttonSortingOrderPrev;
            button.greenTextCanvas.sortingOrder = greenTextSortingOrderPrev;
            button.buttonCanvas.overrideSorting = false;
            Object.Destroy(fadeOutParticles.gameObject);
          });
        }).Pause();
        // Jumps straight to the last carousel element, then animates from there to the page
        // holding the new car; with 4 cars per page, a car at index 8 is on page 2.
        carousel.setPageInstantly(newCarPage - 1);
        var page = indexToPage(carUniqueIdToIndex(newCar.binding.uniqueIdentifier).getOrElse(newCarPage));
        carousel.setPageAnimated(page);
        darkenBackgroundCanvasChangeSortingOrder(true);
        turnOffControls.value = true;
        
        // When the carousel is already still, the tween and particles start at once instead of
        // waiting for movement to finish.
        if (carousel.isMoving) {
          carousel.movementComplete.subscribeForOneEvent(tracker, _ => {
            tween.Play();
            fadeOutParticles.Play();
          });
        }
        else {
          tween.Play();
          fadeOutParticles.Play();
        }
      }

      void track(IDisposable sub) => tracker.track(sub);

      /// <summary>
      /// Only the active page and its two neighbours, wrapped around the page count, show car
      /// sprites, and only cars on the active page get high priority. With 5 pages and page 0
      /// active, pages 4, 0 and 1 show sprites.
      /// </summary>
      void refreshVisibleCars(int activePage) {
        var rightPage = MathUtils.modPositive(activePage + 1, pageCount.value);
        var leftPage = MathUtils.modPositive(activePage - 1, pageCount.value);
        for (int i = 0; i < pageInstantiator.buttons.Count; i++) {
          var page = indexToPage(i);
          var showCarSprite = page == activePage || page == rightPage || page == leftPage;
          pageInstantiator.buttons[i]._1.highPriority.value = page == activePage;
          pageInstantiator.buttons[i]._1.showCarSprite.value = showCarSprite;
        }
      }

      /// <summary>
      /// Pages are rebuilt from scratch on every enter, so cars unlocked elsewhere appear.
      /// </summary>
      public override void onEnter() {
        base.onEnter();
        carUnlocksData.carUnlockBinding.nextUnlockableCar.showCarSprite.value = true;
        initPages();
      }

      /// <summary>
      /// Buttons go back to their pools before the base leave runs.
      /// </summary>
      public override void onLeave() {
        pageInstantiator.resetState();
        foreach (var button in pageInstantiator.buttons) {
          button._1.showCarSprite.value = false;
        }
        whenLeavingScreenWasOnCarUnlockPage =
          carousel.page.value == carousel.elementsCount - 1; 
        carUnlocksData.carUnlockBinding.nextUnlockableCar.showCarSprite.value = false;
        base.onLeave();
      }

      /// <summary>
      /// Resets the buttons, rebuilds the car list, applies carousel spacing and scaling from
      /// config, then fills and commits the pages before choosing a start page. The start page is
      /// the page of the last selected car. If that car isn't found, it is the last car when there
      /// is an unlockable car, else the first.
      /// </summary>
      void initPages() {
        pageInstantiator.resetState();
        cars = getPlayableCarList(lastUniqueId.value);
        carousel.SpaceBetweenSelectedAndAdjacentPages = config.carSelectCfg.spaceBetweenSelectedAndAdjacentPages;
        carousel.SpaceBetweenOtherPages = config.carSelectCfg.spaceBetweenOtherPages;
        carousel.SelectedPageItemsScale = config.carSelectCfg.selectedPageItemsScale;
        carousel.OtherPagesItemsScale = config.carSelectCfg.otherPagesItemsScale;
        carousel.AdjacentToSelectedPageItemsScale = config.carSelectCfg.adjacentToSelectedPageItemsScale;
        carousel.disableDistantElements = F.some(1300f);
        carousel.wrapCarouselAround = config.carSelectCfg.wrapCarouselAround;
        var lastCarIndexOpt = carUniqueIdToIndex(lastUniqueId.value);

        var index = lastCarIndexOpt.getOrElse(carUnlocksData.currentUnlockableCar.isSome ? cars.Length - 1 : 0);
        var page = indexToPage(index);

        foreach (var car in cars) {
          pageInstantiator.addNewCar(car);
        }

        var count = commitCarouselPages();
        // Setting page to count and then clamping to count - 1 lands on the last element, the
        // unlock page: with 3 elements, 3 becomes 2.
        if (whenLeavingScreenWasOnCarUnlockPage)
          page = count;
        page = Mathf.Clamp(page, 0, count - 1);
        carousel.setPageInstantly(page);
        onPageChange(carousel.page.value);
        // A forced unlock runs after the pages exist, since it scrolls to the last element.
        if (carUnlocksData.shouldForceUnlock())
          forceUnlock(carUnlocksData);
      }

      /// <summary>
      /// Rebuilds the carousel's elements from the grids and the unlock page, then forces an update
      /// so elementsCount is current before it is published to pageCount.
      /// </summary>
      int commitCarouselPages() {
        pageInstantiator.getAllPagesForCarousel(carousel);
        carousel.forceUpdate();
        pageCount.value = carousel.elementsCount;
        return carousel.elementsCount;
      }

      /// <summary>
      /// While controls are locked the back press is consumed, and the base handler is skipped.
      /// </summary>
      public override bool handleBack() => 
        turnOffControls.value || base.handleBack();

      /// <summary>
      /// Darkens the screen, resets the overlay to transparent, points the finger animations at the
      /// unlock page and scrolls there. The finger animations stop on the first unlock click.
      /// </summary>
      void forceUnlock(WorldCarUnlocksController worldCarUnlocksData) {
        darkenBackgroundActive.value = true;
        worldCarUnlocksData.carUnlockBinding.setActiveFingerAnimations(true);
        backing.darkenBackground.color = Color.black.withAlpha(0);
        carousel.setPageAnimated(carousel.elementsCount - 1);
        worldCarUnlocksData.carUnlockBinding.unlockClicked.subscribeForOneEvent(tracker, _ => {
          worldCarUnlocksData.carUnlockBinding.setActiveFingerAnimations(false);
        });
      }

      /// <summary>
      /// A car is playable when it is unlocked or its index in the world list is below the world's
      /// unlocked car count. With no last car match the array is returned unchanged. Otherwise
      /// removeAt is called with the car's index and the car, unless the car is already on the last
      /// page.
      /// </summary>
      ImmutableArray<CarsSkinModel> getPlayableCarList(string lastUsedCarUniqueId) {
        var playableCars = world.carsSkinModels.a.Where((model, idx) => 
          model.isUnlocked.value || idx < this.world.binding.unlockedCarCount
        ).ToArray();

        return playableCars.indexWhere(car => car.binding.uniqueIdentifier == lastUsedCarUniqueId).fold(
          playableCars.createByMove(), idx => {
            var lastPage = indexToPage(playableCars.Length - 1);
            var page = indexToPage(idx);
            if (page != lastPage) {
              var element = playableCars[idx];
              playableCars.removeAt(idx, element);
            }

            return playableCars.createByMove();
          });
      }

      /// <summary>
      /// None when no car in the current list has this id.
      /// </summary>
      Option<int> carUniqueIdToIndex(string uniqueId) =>
        cars.indexWhere(a => a.binding.uniqueIdentifier == uniqueId);

      /// <summary>
      /// Integer division: with 3 cars per page, index 7 is on page 2.
      /// </summary>
      int indexToPage(int index) => index / itemsPerPage;

      /// <summary>
      /// Tapping a car on a side page only scrolls to that page; tapping one on the active page
      /// selects it. Taps are ignored while controls are locked.
      /// </summary>
      void buttonClicked(int index) {
        if (turnOffControls.value)
          return;
        var page = indexToPage(index);
        if (page != carousel.page.value)
          carousel.setPageAnimated(page);
        else
          carSelected(cars[index], pageInstantiator.buttons[index]._1);
      }

      /// <summary>
      /// The pointer-up call puts the pressed scale back before the selection is saved and pushed
      /// to the screen's car-click stream.
      /// </summary>
      void carSelected(CarsSkinModel car, CarButton button) {
        button.uiDownScale.pointerUp();
        saveLastCar(car);
        _carClick.push(car);
      }

      void saveLastCar(CarsSkinModel model) => lastUniqueId.value = model.binding.uniqueIdentifier;
    }

    /// <summary>
    /// Pairs a promotion with the transform its overlay is placed under; this screen passes its own
    /// root transform.
    /// </summary>
    public struct GreedyGameCarSelectData {
      public readonly GreedyGamePromotion.Init promotion;
      public readonly Transform promoOverlayParent;

      public GreedyGameCarSelectData(GreedyGamePromotion.Init promotion, Transform promoOverlayParent) {
        this.promotion = promotion;
        this.promoOverlayParent = promoOverlayParent;
      }
    }

    /// <summary>
    /// Lays out car buttons in pooled grids of itemsPerPage each, and hands the grids plus the
    /// unlock page to the carousel.
    /// </summary>
    class PageInstantiator {
      readonly int itemsPerPage;
      readonly GameObjectPool<GameObject> gridPool;
      readonly GameObjectPool<CarButton> buttonPool;
      readonly Transform gridParent;
      readonly Action<int> buttonClicked;
      readonly List<CarouselGameObject> grids = new List<CarouselGameObject>();
      readonly WorldCarUnlocksController carUnlocksData;
      readonly CarMaterialFactory carMaterialFactory;

      /// <summary>
      /// Count of buttons added since the last reset; it decides when a new grid starts.
      /// </summary>
      int currentIndex;
      GameObject currentGrid;
      /// <summary>
      /// Each button paired with its click subscription, in the same order as the screen's car
      /// list.
      /// </summary>
      public readonly List<Tpl<CarButton, IDisposable>> buttons = new List<Tpl<CarButton, IDisposable>>();

      public PageInstantiator(
        int itemsPerPage, GameObjectPool<GameObject> gridPool, GameObjectPool<CarButton> buttonPool,
        Transform gridParent, Action<int> buttonClicked, WorldCarUnlocksController carUnlocksData, CarMaterialFactory carMaterialFactory
      ) {
        this.itemsPerPage = itemsPerPage;
        this.gridPool = gridPool;
        this.buttonPool = buttonPool;
        this.gridParent = gridParent;
        this.buttonClicked = buttonClicked;
        this.carUnlocksData = carUnlocksData;
        this.carMaterialFactory = carMaterialFactory;
      }

      /// <summary>
      /// Disposes each click subscription before the button goes back to the pool, so a reused
      /// button won't call an old handler. The index goes back to zero, so the next car starts a
      /// fresh grid.
      /// </summary>
      public void resetState() {
        currentIndex = 0;
        foreach (var b in buttons) {
          b._2.Dispose();
          b._1.showCarSprite.value = false;
          buttonPool.release(b._1);
        }
        foreach (var g in grids) gridPool.release(g.gameObject);
        grids.Clear();
        buttons.Clear();
      }

      public CarButton addNewCar(CarsSkinModel car) {
        // Starts a new grid every itemsPerPage cars: with 4 per page, cars 0, 4 and 8 each open a
        // grid.
        if (currentIndex % itemsPerPage == 0) {
          currentGrid = gridPool.borrow();
          grids.Add(currentGrid);
          currentGrid.transform.SetParent(gridParent, false);
          currentGrid.SetActive(true);
        }

        var button = buttonPool.borrow();
        button.transform.localScale = Vector3.one * (itemsPerPage == 1 ? 2 : 1);
        button.transform.SetParent(currentGrid.transform, false);
        // A copy of the index is captured, so each handler reports its own button's index.
        var indexClosure = currentIndex;
        // The subscription is not tracked here; it lives in the buttons list and is disposed by
        // resetState.
        var disposable = button.gameObject.uiClick().subscribe(NoOpDisposableTracker.instance, _ => buttonClicked(indexClosure));
        button.setCarWithCurrentParts(car, carMaterialFactory, 30f);
        buttons.Add(F.t(button, (IDisposable) disposable));
        currentIndex++;
        return button;
      }

      /// <summary>
      /// Replaces the carousel's elements with the grids in order and puts the unlock binding last
      /// when a car can still be unlocked. This matches the screen's use of the last element as the
      /// unlock page. The binding is set active or inactive to match whether it is included.
      /// </summary>
      public void getAllPagesForCarousel(Carousel carousel) {
        carousel.editElements(carouselObjects => {
          carouselObjects.Clear();
          var addCarUnlockBinding = carUnlocksData.currentUnlockableCar.isSome;
          var carUnlockBindingGameObject = carUnlocksData.carUnlockBinding.backing.gameObject;
          carUnlockBindingGameObject.SetActive(addCarUnlockBinding);
          carouselObjects.AddRange(grids);

          if (addCarUnlockBinding) {
            carouselObjects.Add(carUnlockBindingGameObject);
          }
        });
      }
    }
  }
}
