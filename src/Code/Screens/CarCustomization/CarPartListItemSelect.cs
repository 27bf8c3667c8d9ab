/*
 * Selectable car-part row that loads a sprites prefab and shows lock, coin-unlock and ad-unlock
 * controls. Init lives with the backing object: it forwards the current LoaderData's loader into a
 * SingleItemLoader, and each load state destroys any shown sprites and stores the result as the
 * pending prefab. tryInitElement, reached through RefreshInit, instantiates that prefab, fits and
 * colors it, and fires carSpritesInitiated, which makes RefreshInit redo sorting orders.
 * RefreshInit is per binding: it sets the loader, price, ad layout and click handlers, and its
 * Dispose resets Init.
 */
using System;
using Assets.Code.Cars.Customizable;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.dispose;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.ResourceReference;
using JetBrains.Annotations;
using Smooth.Dispose;
using UnityEngine;
using UnityEngine.UI;
using static Assets.Code.Utils.RectScaleHelpers;

namespace Assets.Code.Screens.CarCustomization {
  public class CarPartListItemSelect : CarPartListItemBase {
    [SerializeField, NotNull] RectTransform lockedGO, lockedSelectedGO, _unlockWithAdGO, _visualsParentShadowed, _visualsParentBig;
    [SerializeField, NotNull] UIClickForwarder _selectClick, _unlockWithCoins, _unlockWithAd;
    [SerializeField, NotNull] Text priceText;

    public enum ButtonAction { Select, BuyWithCoins, BuyWithAd }

    public class Init {
      public readonly CarPartListItemSelect backing;
      /// <summary>
      /// The no-ads height is the regular height minus the ad button height, e.g. 300 and 80 give
      /// 220.
      /// </summary>
      readonly float lockedSelectedRegularHeight, lockedSelectedNoAdsHeight;
      readonly CarMaterialFactory carMaterialFactory;

      public Init(
        CarPartListItemSelect backing, CarMaterialFactory carMaterialFactory
      ) {
        this.backing = backing;
        this.carMaterialFactory = carMaterialFactory;
        currentSprites = Option<CarPartSpritesBase>.None;
        spritesPrefabToInitialize = Option<CarPartSpritesBase>.None;

        // Read once at construction, before any adAvailable callback resizes the panel.
        lockedSelectedRegularHeight = backing.lockedSelectedGO.rect.height;
        lockedSelectedNoAdsHeight = lockedSelectedRegularHeight - backing._unlockWithAdGO.rect.height;

        // Tied to the backing GameObject rather than a tracker, so this outlives each RefreshInit.
        loader.itemState.subscribe(
          backing.gameObject,
          e => {
            var maybePrefab = e.rightValue;
            // Any shown sprites are destroyed on every new load state, so the previous part's
            // visuals do not stay while the next one is pending.
            foreach (var sprites in currentSprites) {
              UnityEngine.Object.Destroy(sprites.gameObject);
              currentSprites = Option<CarPartSpritesBase>.None;
            }
            spritesPrefabToInitialize = maybePrefab;
          }
        );

        // Only the loader reaches the SingleItemLoader, and an empty option passes through as
        // empty; the color is read later in tryInitElement.
        currentLoader.mapT(a => a.loader).subscribe(
          backing.gameObject,
          otv => loader.currentLoader.value = otv
        );
      }

      public struct LoaderData : IEquatable<LoaderData> {
        public readonly ILoader<CarPartSpritesBase> loader;
        public readonly Option<ColorData> maybeColorData;

        public LoaderData(ILoader<CarPartSpritesBase> loader, Option<ColorData> maybeColorData) {
          this.loader = loader;
          this.maybeColorData = maybeColorData;
        }

        public override string ToString() => $"LoaderData(loader: {loader}, maybeColorData: {maybeColorData})";

        public override int GetHashCode() {
          unchecked {
            int hashCode = 0;
            hashCode = (hashCode * 397) ^ (loader != null ? loader.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ maybeColorData.GetHashCode();
            return hashCode;
          }
        }

        public bool Equals(LoaderData other) => loader.Equals(other.loader) && maybeColorData.Equals(other.maybeColorData);

        public override bool Equals(object obj) {
          if (ReferenceEquals(null, obj)) return false;
          return obj is LoaderData && Equals((LoaderData) obj);
        }

        public static bool operator ==(LoaderData left, LoaderData right) => left.Equals(right);
        public static bool operator !=(LoaderData left, LoaderData right) => !left.Equals(right);
      }


      readonly SingleItemLoader<CarPartSpritesBase> loader = new SingleItemLoader<CarPartSpritesBase>();
      Option<CarPartSpritesBase> spritesPrefabToInitialize, currentSprites;
      readonly Subject<Unit> carSpritesInitiated = new Subject<Unit>();
      readonly IRxRef<Option<LoaderData>> currentLoader = RxRef.a(F.none<LoaderData>());

      /// <summary>
      /// Returns false when no prefab is pending; after a successful call the pending value is
      /// cleared, so a repeat call without a new load returns false.
      /// </summary>
      bool tryInitElement() {
        if (spritesPrefabToInitialize.isNone) return false;

        // The isNone check above guarantees a value here.
        var prefab = spritesPrefabToInitialize.__unsafeGetValue;

        // The prefab's enableUiShadow picks which of the two parents is active and receives the
        // clone.
        var enableShadow = prefab.enableUiShadow;
        backing._visualsParentShadowed.gameObject.SetActive(enableShadow);
        backing._visualsParentBig.gameObject.SetActive(!enableShadow);

        var parent = enableShadow ? backing._visualsParentShadowed : backing._visualsParentBig;
        var sprites = prefab.clone(parent: parent);

        currentSprites = sprites.some();
        // Position is zeroed before fitting so the clone is centred within the parent's rect.
        sprites.transform.localPosition = Vector3.zero;
        fitRescaleUIElement(parent.rect, sprites.uiPositioningRect, sprites.transform, Alignment.Center);

        // Color is applied only when there is both a current LoaderData and a color in it.
        currentLoader.value.flatMap(a => a.maybeColorData).each(c => c.applyTo(sprites, carMaterialFactory));

        // Pushed after currentSprites is set so that the layer refresh it triggers can remap the
        // new sprites.
        carSpritesInitiated.push(F.unit);
        spritesPrefabToInitialize = Option<CarPartSpritesBase>.None;
        return true;
      }

      void reset() {
        // Clearing this pushes an empty loader into the SingleItemLoader through the constructor's
        // subscription.
        currentLoader.value = F.none<LoaderData>();
        spritesPrefabToInitialize = Option<CarPartSpritesBase>.None;
        currentSprites = Option<CarPartSpritesBase>.None;
        backing.baseRect.localScale = Vector3.one;
      }


      public class RefreshInit : CarPartListItemBase.RefreshInit {
        public readonly Init backingInit;
        public readonly CarPartListItemSelect backing;
        /// <summary>
        /// Set by Dispose so outside code can tell a released binding apart.
        /// </summary>
        public bool isDisposed;

        public RefreshInit(
          Disposable<Init> backingDisp, IAssetLoader<CarPartSpritesBase> loader,
          Option<ColorData> colorOpt, IRxVal<ButtonStateData> buttonState, IRxVal<bool> adAvailable, 
          int price, Act<ButtonAction, RectTransform> onClick
        ) : base(backingDisp.value.backing) {
          backingInit = backingDisp.value;
          backing = backingInit.backing;

          adAvailable.subscribe(
              dt,
              available => {
                // Without an ad, the ad button is hidden and the locked-selected panel shrinks to
                // the no-ads height.
                backing._unlockWithAdGO.gameObject.SetActive(available);
                backing.lockedSelectedGO.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, available
                  ? backingInit.lockedSelectedRegularHeight
                  : backingInit.lockedSelectedNoAdsHeight);
              }
            );
          
          // Assigning starts loading of this part's sprites through Init's forwarding
          // subscription.
          backingInit.currentLoader.value = F.some(new LoaderData(loader, colorOpt));

          dt.track(backingDisp);

          // Each of the three buttons reports its own action together with the row's rect.
          backing._selectClick.onClick.subscribe(dt, _ => onClick(ButtonAction.Select, backing.baseRect));
          backing._unlockWithCoins.onClick.subscribe(dt, _ => onClick(ButtonAction.BuyWithCoins, backing.baseRect));
          backing._unlockWithAd.onClick.subscribe(dt, _ => onClick(ButtonAction.BuyWithAd, backing.baseRect));

          // Newly created sprites need their sorting orders set for the current selection state.
          backingInit.carSpritesInitiated.subscribe(dt, _ => refreshLayers(buttonState.value));

          backing.priceText.text = price.ToString();

          // Called last, so the price, loader and click handlers are already in place when the
          // first state is applied.
          init(buttonState);
        }

        public bool tryInitElement() => backingInit.tryInitElement();

        protected override void setButtonState(bool isSelected, bool isSet, bool isUnlocked) {
          base.setButtonState(isSelected, isSet, isUnlocked);
          // When locked, exactly one of the two lock overlays shows, depending on selection; when
          // unlocked, neither does.
          backing.lockedGO.gameObject.SetActive(!isUnlocked && !isSelected);
          backing.lockedSelectedGO.gameObject.SetActive(!isUnlocked && isSelected);
        }

        protected override void refreshLayers(ButtonStateData stateData) {
          base.refreshLayers(stateData);
          foreach (var sprites in backingInit.currentSprites) {
            // canvasses are sorted using sortingLayer and orderInLayer, orderInLayer +1
            // because canvas is created +1 higher to work correctly,
            // and we want to emulate that for nested canvas
            var layer = stateData.isSelected ? backing.selectedVisualsLayer : backing.visualsLayer;
            sprites.remapSortingOrders(layer.sortingLayer.some(), layer.orderInLayer + 1);
          }
        }

        /// <summary>
        /// Base first (scale reset, subscriptions and backing released), then Init's loader and
        /// sprite references are cleared.
        /// </summary>
        public override void Dispose() {
          base.Dispose();
          backingInit.reset();
          isDisposed = true;
        }
      }
    }
  }
}
