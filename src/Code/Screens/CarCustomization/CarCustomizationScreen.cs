/*
 * Runs the car customization menu: it shows the car with its selected parts, offers tabs of
 * fitting parts (wheels, accessories, character, visual effects, body), and lets the player select
 * parts, unlock them with coins or a rewarded ad, reset, or randomize. Init holds the scene
 * bindings, object pools and config, and receives back presses. RefreshInit sets up one visit to
 * the screen. Every tab, panel and button writes into one reactive value of selected parts, which
 * redraws the car sprites and the item highlight states. The visit ends through a future that
 * completes on back, confirm or play, and disposing RefreshInit tears down everything it created.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Assets.Code.Cars.Customizable;
using Assets.Code.Configuration;
using Assets.Code.Models;
using Assets.Code.Screens.Bindings;
using Assets.Code.Screens.enums;
using Assets.Code.Utils;
using JetBrains.Annotations;
using Smooth.Dispose;
using com.beltelor.LORVARELGame.Data;
using UnityEngine;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Components.ui;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.dispose;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Pools;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.Tween.fun_tween;
using UnityEngine.UI;
using com.beltelor.LORVARELLib.ResourceReference;
using com.beltelor.LORVARELLib.unity_serialization;
using com.beltelor.LORVARELLib.Utilities;
using unity_setting_handles;
using ScrollRect = UnityEngine.UI.ScrollRect;
using Rng = com.beltelor.LORVARELLib.Data.Rng;
using Range = com.beltelor.LORVARELLib.Data.Range;

namespace Assets.Code.Screens.CarCustomization {
  public class CarCustomizationScreen : MonoBehaviour, IMB_LateUpdate {
    [SerializeField, NotNull] private UIClickForwarder confirmButton;
    [SerializeField, NotNull] private UIClickForwarder playButton;
    [SerializeField, NotNull] private UIClickForwarder resetButton;
    [SerializeField, NotNull] private UIClickForwarder randomizeButton;
    [SerializeField, NotNull] private AnimatedToggleBinding accessoriesButton;
    [SerializeField, NotNull] private AnimatedToggleBinding wheelsButton;
    [SerializeField, NotNull] private AnimatedToggleBinding bodyButton;
    [SerializeField, NotNull] private AnimatedToggleBinding characterButton;
    [SerializeField, NotNull] private AnimatedToggleBinding visualEffectsButton;
    [SerializeField, NotNull] private CarPartListItemSelect partLayoutItemPrefab;
    [SerializeField, NotNull] private CarPartListItemRemove removeLayoutItemPrefab;
    [SerializeField, NotNull] private VerticalLayoutSeparator separatorPrefab;
    [SerializeField, NotNull] private DynamicVerticalLayout partsLayout;
    [SerializeField, NotNull] private Text carTitle;
    [SerializeField, NotNull] private RectTransform carDisplayParent;
    [SerializeField, NotNull] private GameObject loadingSpinner;
    [SerializeField, NotNull] private GameObject _carShadow;
    [SerializeField, NotNull] private Transform bgParent;

    /// <summary>
    /// Re-emits Unity's LateUpdate each frame. RefreshInit hangs the per-frame sprite update and
    /// the time-boxed list item initialization on it.
    /// </summary>
    private readonly Subject<Unit> onLateUpdate = new Subject<Unit>();

    public void LateUpdate() => onLateUpdate.push(F.unit);

    /// <summary>
    /// Sent to listeners of unlockPartWithCoins when the player buys a part with coins. The screen
    /// does not spend coins itself. The listener is expected to charge price for the part keyed by
    /// uniqueId and then invoke unlock, which unlocks the part permanently and puts it on the car.
    /// </summary>
    public struct UnlockPartData : IEquatable<UnlockPartData> {
      public readonly string uniqueId;
      public readonly int price;
      public readonly Action unlock;
      public UnlockPartData(string uniqueId, int price, Action unlock) {
        this.uniqueId = uniqueId;
        this.price = price;
        this.unlock = unlock;
      }
      public override string ToString() => $"{nameof(UnlockPartData)}(uniqueId: {uniqueId}, price: {price}, unlock: {unlock})";
      /// <summary>
      /// Mixes the three fields with the usual multiply-by-397-and-xor scheme inside unchecked, so
      /// overflow wraps instead of throwing. A null string or delegate contributes 0.
      /// </summary>
      public override int GetHashCode() {
        var hashCode = 0;
        unchecked {
          hashCode = (hashCode * 397) ^ (!ReferenceEquals(uniqueId, null) ? uniqueId.GetHashCode() : 0);
          hashCode = (hashCode * 397) ^ price;
          hashCode = (hashCode * 397) ^ (!ReferenceEquals(unlock, null) ? unlock.GetHashCode() : 0);
        }
        return hashCode;
      }
      /// <summary>
      /// Two values are equal only when the id, the price and the delegate are all equal. Delegate
      /// equality compares target and method, not behaviour.
      /// </summary>
      public bool Equals(UnlockPartData other) => string.Equals(uniqueId, other.uniqueId) && price == other.price && unlock.Equals(other.unlock);
      public override bool Equals(object obj) {
        if (ReferenceEquals(null, obj)) return false;
        return obj is UnlockPartData && Equals((UnlockPartData) obj);
      }
      public static bool operator ==(UnlockPartData left, UnlockPartData right) => left.Equals(right);
      public static bool operator !=(UnlockPartData left, UnlockPartData right) => !left.Equals(right);
    }

    /// <summary>
    /// Final outcome of a visit: the parts selected when the visit ended, and whether the player
    /// pressed play (true) or left through back or confirm (false).
    /// </summary>
    public struct CustomizationResult : IEquatable<CustomizationResult> {
      public readonly CarSprites.PartModelsForSingleCar parts;
      public readonly bool goToPlay;
      public CustomizationResult(CarSprites.PartModelsForSingleCar parts, bool goToPlay) {
        this.parts = parts;
        this.goToPlay = goToPlay;
      }
      public override string ToString() => $"{nameof(CustomizationResult)}(parts: {parts}, goToPlay: {goToPlay})";
      public override int GetHashCode() {
        var hashCode = 0;
        unchecked {
          hashCode = (hashCode * 397) ^ parts.GetHashCode();
          hashCode = (hashCode * 397) ^ goToPlay.GetHashCode();
        }
        return hashCode;
      }
      public bool Equals(CustomizationResult other) => parts.Equals(other.parts) && goToPlay.Equals(other.goToPlay);
      public override bool Equals(object obj) {
        if (ReferenceEquals(null, obj)) return false;
        return obj is CustomizationResult && Equals((CustomizationResult) obj);
      }
      public static bool operator ==(CustomizationResult left, CustomizationResult right) => left.Equals(right);
      public static bool operator !=(CustomizationResult left, CustomizationResult right) => !left.Equals(right);
    }

    /// <summary>
    /// Long-lived screen object for the customization view. It owns the pools of list item views
    /// and the back-press and coin-unlock streams that each RefreshInit visit reuses.
    /// </summary>
    public class Init : DefaultScreen {
      private readonly CarCustomizationScreen backing;
      private readonly Future<LORVARELAds> ads;
      private readonly ImmutableArray<AnimatedToggleBinding> allToggleButtons;
      private readonly LORVARELAnalytics analytics;
      private readonly GameObjectPool<VerticalLayoutSeparator> separatorPool;
      private readonly GameObjectPool<CarPartListItemSelect.Init> partLayoutItemPool;
      private readonly GameObjectPool<CarPartListItemRemove> removePartItemPool;
      private readonly CarMaterialFactory carMaterialFactory;
      public readonly CarCustomizationCfg cfg;

      private readonly Subject<Unit> backPressed = new Subject<Unit>();
      private readonly Subject<UnlockPartData> _unlockPartWithCoins = new Subject<UnlockPartData>();
      public com.beltelor.LORVARELLib.Reactive.IObservable<UnlockPartData> unlockPartWithCoins => _unlockPartWithCoins;

      public Init(
        CarCustomizationScreen backing, Future<LORVARELAds> ads, 
        CarCustomizationCfg cfg, LORVARELAnalytics analytics, 
        CarMaterialFactory carMaterialFactory
      ) : base(ScreensEnum.CarCustomization) {
        this.backing = backing;
        this.ads = ads;
        this.cfg = cfg;
        this.analytics = analytics;
        this.carMaterialFactory = carMaterialFactory;
        // Lists every tab button so disableAllTabButtons can hide them before a visit activates
        // only the tabs that have content.
        allToggleButtons = ImmutableArray.Create(
          backing.accessoriesButton,
          backing.bodyButton,
          backing.wheelsButton,
          backing.characterButton,
          backing.visualEffectsButton
        );
        // The pools build new items by cloning the prefabs from the scene binding. The part item
        // pool wraps each clone in CarPartListItemSelect.Init, and the second argument maps a
        // pooled item back to its game object.
        partLayoutItemPool = GameObjectPool.a(
          GameObjectPool.Init<CarPartListItemSelect.Init>.noReparenting(
            "list item pool",
            () => new CarPartListItemSelect.Init(
              backing.partLayoutItemPrefab.clone(),
              carMaterialFactory
            )
          ),
          init => init.backing.gameObject
        );
        removePartItemPool = GameObjectPool.a(
          GameObjectPool.Init<CarPartListItemRemove>.noReparenting(
            "remove item pool", 
            () => backing.removeLayoutItemPrefab.clone()
          )
        );
        separatorPool = GameObjectPool.a(
          GameObjectPool.Init<VerticalLayoutSeparator>.noReparenting(
            "separator pool", 
            () => backing.separatorPrefab.clone()
          )
        );
      }

      /// <summary>
      /// Hides every tab button. RadioGroup then reactivates only the tabs passed to it, so a tab
      /// without showable parts stays hidden.
      /// </summary>
      private void disableAllTabButtons() {
        foreach (var button in allToggleButtons)
          button.gameObject.SetActive(false);
      }

      /// <summary>
      /// Per-frame time budget for initializing queued part list items in LateUpdate. Items still
      /// left in the queue carry over to later frames.
      /// </summary>
      private static readonly Duration PART_INIT_FRAME_THRESHOLD = 10.millis();

      public override GameObject gameObject => backing.gameObject;
      public override bool backButtonEnabled => false;
      public override bool recordInHistory => false;

      /// <summary>
      /// Back is handled here rather than by screen history. It is reported to RefreshInit, where
      /// it completes the visit exactly like the confirm button (goToPlay false), and true tells
      /// the caller the press was consumed.
      /// </summary>
      public override bool handleBack() {
        backPressed.push(F.unit);
        return true;
      }

      /// <summary>
      /// One visit to the customization screen for a single car. The constructor wires everything.
      /// Dispose, through dt, destroys the backgrounds, the car sprites and the current part panel,
      /// and drops every subscription.
      /// </summary>
      public class RefreshInit
              : ForwardedScreen<Init>, IDisposable {
        /// <summary>
        /// Collects every subscription and cleanup action of this visit so one Dispose releases
        /// them all.
        /// </summary>
        private readonly DisposableTracker dt = new DisposableTracker();
        private CarCustomizationScreen binding => backing.backing;
        private readonly CarsSkinModel car;
        private readonly GameCoinsModel coinsModel;
        private readonly IRxVal<bool> adAvailable;
        public readonly Future<CustomizationResult> selectionCompleted;
        /// <summary>
        /// Single source of truth for the parts on the car. Tab selections, reset and randomize
        /// write it, and the car sprites, the item button states and the final result read it.
        /// </summary>
        private readonly IRxRef<CarSprites.PartModelsForSingleCar> selectedCarParts;
        private readonly FitPartsData fitPartData;
        /// <summary>
        /// Part list items whose views were just created and still need tryInitElement. The
        /// LateUpdate handler drains this queue within PART_INIT_FRAME_THRESHOLD per frame.
        /// </summary>
        private readonly Queue<CarPartListItemSelect.Init.RefreshInit> placedPartItemContainers = new Queue<CarPartListItemSelect.Init.RefreshInit>();
        /// <summary>
        /// Random state for randomize. nextIntInRange advances it through the ref argument.
        /// </summary>
        private Rng rng = Rng.now;
        private const float PART_LAYOUT_ITEM_HEIGHT = 150f;

        public RefreshInit(
          Init backing, CarsSkinModel car, CarSprites.PartsForSingleCar initialParts,
          CarSprites spritesPrefab, FitPartsData fitPartData,
          IRxVal<bool> isEverythingInGameUnlocked,
          WorldBinding.CustomizationBackgroundData backgroundData
        ) : base(backing) {
          this.car = car;
          this.fitPartData = fitPartData;
          var carPartModels = backing.cfg.partUnlocksForAllCarsCfg;
          // Background
          foreach (var bg in backgroundData.customizationScreenBackgroundPrefab.value) {
            // Each background prefab is instantiated under bgParent and destroyed when the visit
            // is disposed.
            var bgInst = Instantiate(bg, binding.bgParent);
            dt.track(new Subscription(
              () => Destroy(bgInst)
            ));
          }
          binding._carShadow.SetActive(backgroundData.showCustomizationShadow);
          // Ads
          adAvailable = backing.ads.toRxVal().flatMap(
            adsOpt => adsOpt.fold<IRxVal<bool>>(
              RxVal.cached(false),
              a => a.rewardedAdAvailable
            )
          );
          // Title
          binding.carTitle.text = car.binding.title;
          // Selected car parts
          selectedCarParts = RxRef.a(
            initialParts.createModels(carPartModels)
          );
          // Sprites
          var sprites = createSprites(spritesPrefab);
          // Async
          selectionCompleted = backing.backPressed.join(binding.confirmButton.onClick).map(_ => false)
            .join(binding.playButton.onClick.map(_ => true))
            .map(
              goToPlay => new CustomizationResult(selectedCarParts.value, goToPlay)
            ).toFuture();
          // Init parts screen
          var defaultCarParts = sprites.defaultCarParts().createModels(carPartModels);
          // defaultCarParts is the car's stock setup. The reset button restores it, and its models
          // are used as the default parts when deciding whether a part is usable.
          var allModels = defaultCarParts.allModels;
          // Holds the panel of the tab that is currently open. setLayout disposes the old panel
          // before storing the new one, so at most one panel is live, and dt disposes the last
          // one.
          IDisposable currentLayout = F.emptyDisposable;
          dt.track(new Subscription(() => {
            currentLayout.Dispose();
          }));
          void setLayout(IDisposable layout) {
            currentLayout.Dispose();
            currentLayout = layout;
          }

          // Builds one tab from the part types whose selectionTab matches tab, one group per type.
          // Each part carries a reactive usable flag, and a group's parts are ordered by
          // !isUsable, so usable parts (false) come before unusable ones (true).
          TabData<Binding> createTabData<Binding>(
            CarPartSelectionTab tab,
            IDictionary<CarPartType, ImmutableList<CarPartModel<Binding>>> fitParts,
            IEnumerable<CarPartModel<Binding>> defaultParts
          ) where Binding : CarPartBinding => new TabData<Binding>(
            fitParts.Where(
              a => a.Key.selectionTab == tab
            ).Select(
              a => {
                var list = a.Value.Select(
                  part => new CarPartData<Binding>(part, part.isUsableRx(car, defaultParts, isEverythingInGameUnlocked))
                ).ToImmutableList();
                return new CarPartLayoutDataGroup<Binding>(a.Key, list.OrderBySafe(__ => !__.part.isUsable(car, defaultParts)).ToImmutableList());
              }
            ).ToImmutableList()
          );

          // Init tabs
          var accessoryTabData = createTabData(
            CarPartSelectionTab.Accessories, 
            fitPartData.accessories, 
            allModels.accessoryPartModels
          );
          // Accessory panel. A part counts as set if it is in the accessory list. A type counts as
          // set if any accessory shares its slot. Selecting replaces everything in the selected
          // type's slot. If the type has no slot, the selection changes nothing.
          var accessoryTabDataOpt = createTab(
            accessoryTabData,
            binding.accessoriesButton, 
            tab => setLayout(initPanel(
              tab, 
              selectedCarParts.map(_ => _.accessories), 
              (list, type) => type.fold(
                a => list.Contains(a), 
                t => fitPartData.accessorySlots.getSlotForType(t).exists(
                  slot => list.Exists(model => slot.types.contains(model.binding.type))
                )
              ), 
              selection => {
                var itemSlot = fitPartData.accessorySlots.getSlotForType(selection.type);
                // Remove all parts in the slot
                foreach (var slot in itemSlot) {
                  // Removes every accessory whose type belongs to the slot, then adds the selected
                  // part only when one was selected. An empty selection therefore just clears the
                  // slot.
                  selectedCarParts.value = selectedCarParts.value.withAccessories(
                    selectedCarParts.value.accessories.RemoveAll(a => slot.contains(a.binding.type)).mapVal(
                      a => selection.selected.isSome 
                      ? a.Add(selection.selected.__unsafeGetValue)
                      : a
                    )
                  );
                }
              }
            ))
          );
          var wheelTabData = createTabData(
            CarPartSelectionTab.Wheels, 
            fitPartData.wheels,
            allModels.wheelPartModels
          );
          // Wheel panel. Only the left wheels are checked for the set state. Selecting maps each
          // left and right wheel placement to the selected wheel, so all placements get the same
          // part, and an empty selection leaves the placements without a wheel.
          var wheelTabDataOpt = createTab(
            wheelTabData,
            binding.wheelsButton, 
            w => setLayout(initPanel(
              w, selectedCarParts.map(_ => _.leftWheels), 
              (l, e) => l.exists(_ => 
                e.fold(p => _ == p, t => _.binding.type == t)
              ), 
              selection => {
                selectedCarParts.value = selectedCarParts.value.withWheels(
                  sprites.rightWheelPlacements.value.flatMap(_ => selection.selected),
                  sprites.leftWheelPlacements.value.flatMap(_ => selection.selected)
                );
              }
            ))
          );
          var bodyTabData = createTabData(
            CarPartSelectionTab.Body,
            fitPartData.bodies,
            allModels.bodyPartModels
          );
          // Body panel. A body is only replaced, never removed: an empty selection leaves the
          // current body unchanged.
          var bodyTabDataOpt = createTab(
            bodyTabData,
            binding.bodyButton, 
            b => setLayout(initPanel(
              b, selectedCarParts.map(a => a.body), 
              (body, e) => e.fold(p => body == p, t => body.binding.type == t),
              selection => {
                var setPart = selection.selected;
                foreach (var part in setPart)
                  selectedCarParts.value = selectedCarParts.value.withBody(part);
              }
            ))
          );
          // Takes its parts from the same accessory dictionary as the accessory tab, but
          // createTabData keeps only the types whose selectionTab is Character. Set-state and
          // selection work exactly like accessories.
          var characterTabData = createTabData(
            CarPartSelectionTab.Character, 
            fitPartData.accessories, 
            allModels.accessoryPartModels
          );
          var characterTabDataOpt = createTab(
            characterTabData,
            binding.characterButton, 
            c => setLayout(initPanel(
              c, selectedCarParts.map(a => a.accessories), 
              (list, type) => type.fold(
                a => list.Contains(a), 
                t => fitPartData.accessorySlots.getSlotForType(t).exists(
                  slot => list.Exists(model => slot.types.contains(model.binding.type))
                )
              ), 
              selection => {
                var itemSlot = fitPartData.accessorySlots.getSlotForType(selection.type);
                // Remove all parts in the slot
                foreach (var slot in itemSlot) {
                  selectedCarParts.value = selectedCarParts.value.withAccessories(
                    selectedCarParts.value.accessories.RemoveAll(a => slot.contains(a.binding.type)).mapVal(
                      a => selection.selected.isSome 
                      ? a.Add(selection.selected.__unsafeGetValue)
                      : a
                    )
                  );
                }
              }
            ))
          );
          // Same accessory dictionary again, filtered to the VisualEffects tab, with the same
          // slot-replacing selection.
          var vfxTabData = createTabData(
            CarPartSelectionTab.VisualEffects, 
            fitPartData.accessories, 
            allModels.accessoryPartModels
          );
          var vfxTabDataOpt = createTab(
            vfxTabData,
            binding.visualEffectsButton,
            v => setLayout(initPanel(
              v, selectedCarParts.map(a => a.accessories), 
              (list, type) => type.fold(
                a => list.Contains(a), 
                t => fitPartData.accessorySlots.getSlotForType(t).exists(
                  slot => list.Exists(model => slot.types.contains(model.binding.type))
                )
              ), 
              selection => {
                var itemSlot = fitPartData.accessorySlots.getSlotForType(selection.type);
                // Remove all parts in the slot
                foreach (var slot in itemSlot) {
                  selectedCarParts.value = selectedCarParts.value.withAccessories(
                    selectedCarParts.value.accessories.RemoveAll(a => slot.contains(a.binding.type)).mapVal(
                      a => selection.selected.isSome 
                      ? a.Add(selection.selected.__unsafeGetValue)
                      : a
                    )
                  );
                }
              }
            ))
          );
          // collect drops the tabs that createTab returned as none. The order here decides which
          // tab opens first: the wheel tab, if it has content.
          var allTabs = new []{
            wheelTabDataOpt,
            accessoryTabDataOpt,
            characterTabDataOpt,
            vfxTabDataOpt,
            bodyTabDataOpt
          }.collect(a => a).ToImmutableArray();
          // Disable all tab buttons
          backing.disableAllTabButtons();
          // Init radio logic
          var radioGroup = new RadioGroup(allTabs, allTabs.First());
          dt.track(radioGroup);
          // Reset button
          binding.resetButton.onClick.subscribe(dt, _ => {
            selectedCarParts.value = defaultCarParts;
          });
          // Randomize button
          Option<CarPartModel<Binding>> getRandomPart<Binding>(
            IEnumerable<CarPartLayoutDataGroup<Binding>> groups
          ) where Binding : CarPartBinding =>
            groups.Where(
              group => group.dataGroup.Any(
                part => part.unlocked.value
              )
            ).ToImmutableList().random().flatMap(getRandomUnlockedPart<Binding>);

          binding.randomizeButton.onClick.subscribe(dt, _ => {
            var randomBodyOpt = getRandomPart(bodyTabData.groups);
            if (randomBodyOpt.isNone) {
              Log.d.error($"{nameof(randomBodyOpt)} is none. This should not happen");
            }
            else {
              var randomBody = randomBodyOpt.get;
              var randomWheel = getRandomPart(wheelTabData.groups);
              // Takes at most one random unlocked accessory per group across the accessory,
              // character and effects tabs. The candidates are then grouped by their slot and one
              // is kept per group, so two chosen accessories never share a slot value.
              var randomAccessories = accessoryTabData.groups
                .Concat(characterTabData.groups)
                .Concat(vfxTabData.groups)
                .collect(getRandomUnlockedPart<AccessoryPartBinding>)
                .GroupBy(model => fitPartData.accessorySlots.getSlotForType(model.binding.type))
                .collect(__ => __.ToArray().random())
                .ToImmutableList();
              selectedCarParts.value = new CarSprites.PartModelsForSingleCar(
                randomBody,
                sprites.rightWheelPlacements.value.flatMap(__ => randomWheel),
                sprites.leftWheelPlacements.value.flatMap(__ => randomWheel),
                randomAccessories
              );
            }
          });
          // Update
          binding.onLateUpdate.subscribe(dt, _ => {
            // Environment.TickCount is milliseconds. Once more than 10 ms have passed since this
            // frame's start, the remaining items wait for the next frame.
            var millis = Environment.TickCount;
            while (placedPartItemContainers.Count > 0) {
              if (Environment.TickCount - millis > PART_INIT_FRAME_THRESHOLD.millis) break;
              var container = placedPartItemContainers.Peek();
              // A disposed item, or one whose initialization reports done, leaves the queue. An
              // item that is not ready yet stops the loop, so later items are not initialized
              // ahead of it.
              if (container.isDisposed || container.tryInitElement())
                placedPartItemContainers.Dequeue();
              else
                break;
            }
          });
        }

        /// <summary>
        /// Creates the car preview under carDisplayParent, fits it to the parent's rect aligned to
        /// the bottom, and rebuilds its parts whenever selectedCarParts changes. The parent's
        /// original scale is saved so it can be restored when the preview is destroyed on dispose.
        /// </summary>
        private CarSprites createSprites(CarSprites prefab) {
          var parent = binding.carDisplayParent;
          var originalScale = parent.localScale;
          var sprites = Instantiate(prefab, parent, false);

          void qualifyTypes(Fn<CarSprites, CarSprites.UnityOptionWheelPlacements> f) {}
          qualifyTypes(_ => _.leftWheelPlacements);
          qualifyTypes(_ => _.rightWheelPlacements);

          // placing on right position
          sprites.transform.localPosition = Vector3.zero;
          RectScaleHelpers.fitRescaleUIElement(
            parent.rect, sprites.uiDemoCarRect, parent, RectScaleHelpers.Alignment.Bottom
          );

          // Each change shows the spinner and loads the part sprites asynchronously. When loading
          // completes, the spawner is applied to the same sprites instance, the spinner is hidden
          // and the preview is re-initialized for the customization UI.
          selectedCarParts.subscribe(dt, p => {
            binding.loadingSpinner.gameObject.SetActive(true);
            var spawnSprites = CarSprites.loadCarPartsSpawnerAsync(
              new CarSprites.LoaderArgs(
                p.partsForSingleCar(), Layers.UI.some(), backing.carMaterialFactory
              )
            )._2;
            spawnSprites.onComplete(
              spawnCarParts => {
                spawnCarParts.Invoke(sprites);
                binding.loadingSpinner.gameObject.SetActive(false);
                sprites.customizationUiInit();
              }
            );
          });
          dt.track(Smooth.Dispose.Disposable<Unit>.Borrow(
            F.unit, _ => {
              Destroy(sprites.gameObject);
              parent.localScale = originalScale;
            }
          ));

          binding.onLateUpdate.subscribe(dt, _ => sprites.inMenuUpdate());

          return sprites;
        }

        /// <summary>
        /// Picks uniformly among a group's unlocked parts. For a removable type the range reaches
        /// list.Length, and drawing that value returns none, meaning "leave this type empty". For
        /// example, with 3 unlocked parts the range is 0..3 when removable and 0..2 otherwise, so a
        /// non-removable type cannot draw the empty value.
        /// </summary>
        private Option<CarPartModel<Binding>> getRandomUnlockedPart<Binding>(
          CarPartLayoutDataGroup<Binding> group
        ) where Binding : CarPartBinding {
          var list = group.dataGroup.Where(
            a => a.unlocked.value
          ).Select(
            a => a.part
          ).ToArray();
          // No unlocked part gives none without touching rng.
          if(list.isEmpty())
            return Option<CarPartModel<Binding>>.None;
          else {
            var range = new Range(
              0, list.Length - (group.type.removable ? 0 : 1)
            );
            var value = rng.nextIntInRange(range, ref rng);
            return value != list.Length 
            ? F.some(list.a(value))
            : Option<CarPartModel<Binding>>.None;
          }
        }

        /// <summary>
        /// Builds the scrolling panel for one tab: for each shown group, a title separator, a
        /// remove item if the type is removable, and one item per part, followed by a spacer.
        /// currentlySet is the car state relevant to this tab, isSetFn tells whether a part or a
        /// whole type is on the car, and setPart writes a selection back into selectedCarParts.
        /// </summary>
        private DynamicVerticalLayout.Init initPanel<A, Binding>(
          TabData<Binding> tabData,
          IRxVal<A> currentlySet,
          Fn<A, Either<CarPartModel<Binding>, CarPartType>, bool> isSetFn,
          Act<CarPartSelection<Binding>> setPart
        ) where Binding : CarPartBinding {
          // Selected part with type (without part)
          var currentlySelected = RxRef.a(
            F.t(tabData.groups.First().dataGroup.First().part.binding.type, F.none<CarPartModel<Binding>>())
          );
          // Reset panel scroll to top
          binding.partsLayout.scrollRect.verticalNormalizedPosition = 1;
          // Create panel
          var panel = new DynamicVerticalLayout.Init(
            binding.partsLayout,
            tabData.groups.Where(a => a.shouldBeShownInUI).SelectMany(
              group => {
                // Separator
                var separatorData = new SeparatorItem(backing.separatorPool, group.type.partTitle);
                // Remove button
                var type = group.type;
                // Only removable types get a remove item. It counts as selected when the highlight
                // is on its type with no part, and as set when nothing of its type is on the car.
                var removeButton = type.removable.opt(
                  () => new CarPartItemEmpty(
                    backing.removePartItemPool, 
                    currentlySet.zip(
                      currentlySelected,
                      (cSet, cSelected) => new CarPartListItemBase.RefreshInit.ButtonStateData(
                        isSelected: cSelected._1 == type && cSelected._2.isNone,
                        isSet: !isSetFn(cSet, type),
                        isUnlocked: true
                      )
                    ),
                    () => {
                      var setPartValue = F.none<CarPartModel<Binding>>();
                      setPart(
                        new CarPartSelection<Binding>(
                          group.type, setPartValue
                        )
                      );
                      // The highlight is updated after setPart, so it moves to this remove item
                      // whatever setPart did.
                      currentlySelected.value = F.t(type, setPartValue);
                    }
                  ).upcast(default(DynamicVerticalLayout.IElementData))
                );
                // Part items
                var partItems = group.dataGroup.Select(
                  partData => {
                    var part = partData.part;
                    var uniqueId = part.prefKey;
                    // Item
                    var price = Mathf.RoundToInt(
                      part.getCoinPrice(backing.cfg.baseCoinPrice)
                    );
                    var buttonStatus = currentlySet.zip(
                      currentlySelected, partData.unlocked,
                      (cSet, cSelected, pUnlocked) => new CarPartListItemBase.RefreshInit.ButtonStateData(
                        isSelected: cSelected._2.exists(a => a == part), 
                        isSet: isSetFn(cSet, part), 
                        isUnlocked: pUnlocked
                      )
                    );
                    return new CarPartItem(
                      backing.partLayoutItemPool,
                      part, buttonStatus,
                      adAvailable, price,
                      (buttonAction, transform) => {
                        // Every click first scrolls the list so the clicked item is centered.
                        centerScrollRectToItem(
                          binding.partsLayout.scrollRect, 
                          binding.partsLayout.maskRect, 
                          transform
                        );
                        switch(buttonAction) {
                          case CarPartListItemSelect.ButtonAction.Select:
                            // Locked parts are highlighted but not put on the car.
                            if (partData.unlocked.value)
                              setPart(new CarPartSelection<Binding>(type, part.some()));
                            break;
                          case CarPartListItemSelect.ButtonAction.BuyWithCoins:
                            // Unlocking is left to whoever handles the coin purchase, through the
                            // callback, which also puts the part on the car.
                            backing._unlockPartWithCoins.push(new UnlockPartData(
                              uniqueId, price, () => {
                                part.unlockPermanentlyFor(car);
                                setPart(new CarPartSelection<Binding>(type, part.some()));
                              }
                            ));
                            break;
                          case CarPartListItemSelect.ButtonAction.BuyWithAd:
                            // Runs only when the ads future has completed with an ads object and
                            // showRewarded returned a reward. The part is unlocked and set only if
                            // the video completes as watched.
                            foreach (var reward in backing.ads.value.flatMap(
                              a => a.showRewarded(backing.analyticsScreenName())
                            )) {
                              var result = reward.videoWatched;
                              result.onComplete(accepted => {
                                if (accepted) {
                                  part.unlockPermanentlyFor(car);
                                  setPart(new CarPartSelection<Binding>(type, part.some()));
                                }
                              });
                            }
                            break;
                        }
                        // Runs for every action, including locked selections and purchases still
                        // in progress, so the clicked item is always highlighted.
                        currentlySelected.value = F.t(type, part.some());
                      },
                      initResult => placedPartItemContainers.Enqueue(initResult)
                    );
                  }
                );
                return new DynamicVerticalLayout.IElementData[] { separatorData }
                  .Concat(removeButton)
                  .Concat(partItems);
              }
            )
            .Concat<DynamicVerticalLayout.IElementData>(new DynamicVerticalLayout.EmptyElement(PART_LAYOUT_ITEM_HEIGHT, new Percentage(1f)))
            .ToImmutableArray()
          );
          return panel;
        }

        /// <summary>
        /// Tweens the scroll position over 0.2 s so the item sits mid-view. The item's distance
        /// from the content top is turned into a height from the bottom and remapped from the range
        /// where centering is possible (half a mask height from either end) onto the full content
        /// height, then normalized. For example, with content 1000 and mask 400, an item at y -300
        /// gives 700, remapped from 200..800 onto 0..1000. The tweened value is clamped to 0..1 and
        /// only y changes.
        /// </summary>
        private static void centerScrollRectToItem(
          ScrollRect scrollRect, RectTransform maskTransform, RectTransform itemTransform
        ) {
          var contentTransform = scrollRect.content;
          var viewRectHeight = contentTransform.rect.height;
          var visibleMaskHeight = maskTransform.rect.height / 2f;
          var startingNormalizedPos = scrollRect.normalizedPosition;
          var middleItemYPos = viewRectHeight - Math.Abs(itemTransform.localPosition.y);
          var middleItemPos = MathUtils.remap(
            middleItemYPos,
            visibleMaskHeight, viewRectHeight - visibleMaskHeight, 
            0.0f, viewRectHeight
          );
          var middleItemNormalized = middleItemPos / viewRectHeight;
          Tweener.a(
            TweenLerp.tween(
              TweenLerp.float_, startingNormalizedPos.y, middleItemNormalized, Eases.quadInOut, 0.2f
            ),
            scrollRect, (yPos, s) =>
              s.normalizedPosition = startingNormalizedPos.withY(Mathf.Clamp01(yPos))
          ).managed().play(true);
        }

        public void Dispose() => dt.Dispose();

        private static readonly Percentage PART_LAYOUT_ITEM_WIDTH = new Percentage(0.25f);

        /// <summary>
        /// A tab exists only when at least one of its groups should be shown in the UI. Otherwise
        /// none is returned and its button stays hidden.
        /// </summary>
        private static Option<IRadioButtonData> createTab<Binding>(
          TabData<Binding> tabData, AnimatedToggleBinding boundButton,
          Act<TabData<Binding>> initTab
        ) where Binding : CarPartBinding => tabData.groups.Any(a => a.shouldBeShownInUI).opt<IRadioButtonData>(
          new TabInit<Binding>(boundButton, initTab, tabData)
        );

        #region Nested types

        private interface IRadioButtonData {
          AnimatedToggleBinding button { get; }
          void onSelect();
        }

        /// <summary>
        /// Links a tab button to the action that builds that tab's panel from its data.
        /// </summary>
        private class TabInit<Binding> : IRadioButtonData where Binding : CarPartBinding {
          public AnimatedToggleBinding button { get; }
          private readonly Act<TabData<Binding>> init;
          private readonly TabData<Binding> tabData;
          public TabInit(AnimatedToggleBinding button, Act<TabData<Binding>> init, TabData<Binding> tabData) {
            this.button = button;
            this.init = init;
            this.tabData = tabData;
          }
          void IRadioButtonData.onSelect() => init(tabData);
        }

        private class TabData<Binding> where Binding : CarPartBinding {
          public readonly ImmutableList<CarPartLayoutDataGroup<Binding>> groups;
          public TabData(ImmutableList<CarPartLayoutDataGroup<Binding>> groups) {
            this.groups = groups;
          }
        }
        private class CarPartLayoutDataGroup<Binding> where Binding : CarPartBinding {
          public readonly CarPartType type;
          public readonly ImmutableList<CarPartData<Binding>> dataGroup;
          public CarPartLayoutDataGroup(CarPartType type, ImmutableList<CarPartData<Binding>> dataGroup) {
            this.dataGroup = dataGroup;
            this.type = type;
          }
          /// <summary>
          /// A non-removable type with one part offers no choice, so its group is hidden.
          /// </summary>
          public bool shouldBeShownInUI => type.removable || dataGroup.Count > 1;
        }

        private class CarPartData<Binding> where Binding : CarPartBinding {
          public readonly CarPartModel<Binding> part;
          public IRxVal<bool> unlocked { get; }
          public CarPartData(CarPartModel<Binding> part, IRxVal<bool> unlocked) {
            this.part = part;
            this.unlocked = unlocked;
          }
        }

        /// <summary>
        /// Keeps exactly one tab active. Clicking the already active tab does nothing. Clicking
        /// another tab builds its panel and turns its button on while turning the others off.
        /// </summary>
        private class RadioGroup : IDisposable {
          private readonly ImmutableArray<IRadioButtonData> buttonData;
          private IRadioButtonData selected;
          private readonly DisposableTracker dt = new DisposableTracker();
          public RadioGroup(ImmutableArray<IRadioButtonData> buttonData, IRadioButtonData initial) {
            this.buttonData = buttonData;
            foreach (var data in buttonData) {
              var button = data.button;
              button.gameObject.SetActive(true);
              // Each subscription is held by the group's own tracker, and the button is
              // reactivated here after disableAllTabButtons hid it.
              button.uiClick.subscribe(dt, _ => refreshButtons(data));
            }
            refreshButtons(initial);
          }
          private void refreshButtons(IRadioButtonData clicked) {
            // Reference comparison, so re-clicking the open tab does not rebuild its panel.
            if (selected == clicked) return;
            clicked.onSelect();
            foreach (var d in buttonData) {
              var select = d == clicked;
              d.button.setEnabled(select);
            }
            selected = clicked;
          }
          public void Dispose() => dt.Dispose();
        }

        // DATA

        private class SeparatorItem : DynamicVerticalLayout.IElementWithViewData {
          private readonly GameObjectPool<VerticalLayoutSeparator> pool;
          private readonly string title;
          public float height => 100;
          public Percentage width => new Percentage(1);
          public Option<DynamicVerticalLayout.IElementWithViewData> asElementWithView => F.some<DynamicVerticalLayout.IElementWithViewData>(this);
          public SeparatorItem(GameObjectPool<VerticalLayoutSeparator> pool, string title) {
            this.pool = pool;
            this.title = title;
          }
          public DynamicVerticalLayout.IElementView createItem(Transform parent) {
            // The borrowed container goes back to the pool when the returned view is disposed.
            var container = pool.BorrowDisposable();
            container.value.transform.SetParent(parent, false);
            return new VerticalLayoutSeparator.Init(container, title);
          }
        }

        /// <summary>
        /// The remove row of a removable type. Its button state and click action come from
        /// initPanel.
        /// </summary>
        private class CarPartItemEmpty : DynamicVerticalLayout.IElementWithViewData {
          private readonly GameObjectPool<CarPartListItemRemove> pool;
          private readonly IRxVal<CarPartListItemBase.RefreshInit.ButtonStateData> buttonState;
          private readonly Action onClick;
          public float height => PART_LAYOUT_ITEM_HEIGHT;
          public Percentage width => PART_LAYOUT_ITEM_WIDTH;
          public Option<DynamicVerticalLayout.IElementWithViewData> asElementWithView => F.some<DynamicVerticalLayout.IElementWithViewData>(this);
          public CarPartItemEmpty(
            GameObjectPool<CarPartListItemRemove> pool, IRxVal<CarPartListItemBase.RefreshInit.ButtonStateData> buttonState, Action onClick
          ) {
            this.pool = pool;
            this.onClick = onClick;
            this.buttonState = buttonState;
          }
          public DynamicVerticalLayout.IElementView createItem(Transform parent) {
            var container = pool.BorrowDisposable();
            container.value.transform.SetParent(parent, false);
            // Pooled views can come back with another scale, so the scale is reset to one.
            container.value.transform.localScale = Vector3.one;
            return new CarPartListItemRemove.RefreshInit(container, buttonState, onClick);
          }
        }

        /// <summary>
        /// One part row. Its view is borrowed from the pool and shows the part's sprites, color,
        /// price, ad availability and button state.
        /// </summary>
        private class CarPartItem : DynamicVerticalLayout.IElementWithViewData {
          private readonly GameObjectPool<CarPartListItemSelect.Init> pool;
          private readonly CarPartModel data;
          private readonly IRxVal<CarPartListItemBase.RefreshInit.ButtonStateData> buttonState;
          private readonly IRxVal<bool> adAvailable;
          private readonly Act<CarPartListItemSelect.ButtonAction, RectTransform> onClick;
          private readonly Act<CarPartListItemSelect.Init.RefreshInit> onItemPlaced;
          private readonly int price;
          public float height => PART_LAYOUT_ITEM_HEIGHT;
          public Percentage width => PART_LAYOUT_ITEM_WIDTH;
          public Option<DynamicVerticalLayout.IElementWithViewData> asElementWithView => F.some<DynamicVerticalLayout.IElementWithViewData>(this);
          public CarPartItem(
            GameObjectPool<CarPartListItemSelect.Init> pool,
            CarPartModel data,
            IRxVal<CarPartListItemBase.RefreshInit.ButtonStateData> buttonState,
            IRxVal<bool> adAvailable,
            int price,
            Act<CarPartListItemSelect.ButtonAction, RectTransform> onClick,
            Act<CarPartListItemSelect.Init.RefreshInit> onItemPlaced
          ) {
            this.pool = pool;
            this.data = data;
            this.onClick = onClick;
            this.buttonState = buttonState;
            this.adAvailable = adAvailable;
            this.price = price;
            this.onItemPlaced = onItemPlaced;
          }
          public DynamicVerticalLayout.IElementView createItem(Transform parent) {
            var container = pool.BorrowDisposable();
            container.value.backing.transform.SetParent(parent, false);
            container.value.backing.transform.localScale = Vector3.one;
            // Uses the part's UI override loader when there is one, otherwise the part's own
            // loader, both treated as CarPartSpritesBase.
            var initResult = new CarPartListItemSelect.Init.RefreshInit(
              container, this.data.binding.uiOverride.fold(
                () => this.data.binding.partLoader.map(a => a.upcast(default(CarPartSpritesBase))), 
                data => data.loader.map(a => a.upcast(default(CarPartSpritesBase)))
              ),
              this.data.colorOpt, buttonState, adAvailable, price, onClick
            );
            onItemPlaced(initResult);
            return initResult;
          }
        }

        /// <summary>
        /// A request to put a part of the given type on the car. An empty selected value asks for
        /// the type to be removed.
        /// </summary>
        private struct CarPartSelection<Binding> where Binding : CarPartBinding {
          public readonly CarPartType type;
          public readonly Option<CarPartModel<Binding>> selected;
          public CarPartSelection(CarPartType type, Option<CarPartModel<Binding>> selected) {
            this.type = type;
            this.selected = selected;
          }
        }

        #endregion
      }
    }
  }
}
