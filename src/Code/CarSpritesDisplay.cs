/*
 * Turns a car skin model into a sprite hierarchy instantiated under an icon parent. A caller sets
 * the car through setCarWithCurrentParts, and the reactive chains built in Start do the rest: the
 * car's title goes into every name Text, and the car combined with showCarSprite feeds an optional
 * loader into a single-item loader. When the loader's state changes, the old sprites are destroyed
 * and the new ones are spawned, positioned, scaled and sorted. The sorting layer and order offset
 * in layerOffsetRef are reapplied whenever it changes, and the last applied offset is remembered
 * so offsets do not pile up.
 */
using System.Collections.Generic;
using AdvancedInspector;
using Assets.Code.Cars.Customizable;
using Assets.Code.Models;
using com.beltelor.LORVARELGame.Data;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.dispose;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.ResourceReference;
using com.beltelor.LORVARELLib.unity_serialization;
using JetBrains.Annotations;
using unity_setting_handles;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code
{
    public class CarSpritesDisplay : MonoBehaviour, IMB_Start, IMB_OnDestroy
    {
        /// <summary>
        /// Stays none until setCarWithCurrentParts is called.
        /// </summary>
        private readonly IRxRef<Option<CarData>> currentCar = RxRef.a(F.none<CarData>());
        /// <summary>
        /// Collects subscriptions and the loader so that OnDestroy can dispose of them together.
        /// </summary>
        private readonly DisposableTracker tracker = new DisposableTracker();
        /// <summary>
        /// The sprite instance currently spawned, or none before the first spawn and right after a
        /// state change removes it.
        /// </summary>
        private readonly IRxRef<Option<CarSprites>> carSprites = RxRef.a(F.none<CarSprites>());
        private readonly SingleItemLoader<CarToSpawn> loader = new SingleItemLoader<CarToSpawn>();
        
        /// <summary>
        /// Defaults to the Car sorting layer with an order offset of 0.
        /// </summary>
        public readonly IRxRef<LayerOffset> layerOffsetRef = RxRef.a(new LayerOffset( SortingLayers.Car, 0 ));
        /// <summary>
        /// False by default, so no sprites load even after a car is set, until a caller sets this
        /// to true.
        /// </summary>
        public readonly IRxRef<bool> showCarSprite = RxRef.a(false);
        public readonly IRxRef<bool> highPriority = RxRef.a(true);

        [SerializeField, NotNull, Inspect( RenderList = RenderList.Default ), Help( HelpType.Info,
         "Some displays do not show names. " +
         "Others might have more than one name. " +
         "For example lockable car button can has different text styles for different states.")]
        private Text[] carNames;

        [SerializeField, NotNull, Inspect( RenderList = RenderList.Default )]
        private Transform iconParent;

        [SerializeField, NotNull, Inspect( RenderList = RenderList.Default )]
        private UnityOptionGameObject loading;

        /// <summary>
        /// When false, the spawned sprites sit at the local origin instead of at the prefab's
        /// uiIconOffset.
        /// </summary>
        [SerializeField, Inspect( RenderList = RenderList.Default )]
        private bool useIconOffset = true;

        /// <summary>
        /// scale is stored before currentCar is assigned, because the spawn step reads scale when
        /// the reactive chain reacts.
        /// </summary>
        public void setCarWithCurrentParts(CarsSkinModel carModel, CarMaterialFactory carMaterialFactory, float scale = 30f)
        {
            this.scale = scale;
            currentCar.value = new CarData(carModel, carMaterialFactory).some();
        }

        private float scale;
        /// <summary>
        /// The order offset already added to the spawned renderers. It is reset to 0 when they are
        /// destroyed, because a fresh instance starts from the prefab's own orders.
        /// </summary>
        private int currentSortingOrderOffset;

        /// <summary>
        /// Two offsets match when both their layer ids and their order offsets match.
        /// </summary>
        public struct LayerOffset : System.IEquatable<LayerOffset> {
            public readonly UnitySortingLayer sortingLayerOverride;
            public readonly int sortingOrderOffset;

            public LayerOffset(UnitySortingLayer sortingLayerOverride, int sortingOrderOffset) {
                this.sortingLayerOverride = sortingLayerOverride;
                this.sortingOrderOffset = sortingOrderOffset;
            }

            public bool Equals(LayerOffset other) {
                return sortingLayerOverride != null && sortingLayerOverride.id == other.sortingLayerOverride.id && sortingOrderOffset == other.sortingOrderOffset;
            }

            public override bool Equals(object obj) {
                if (ReferenceEquals(null, obj)) return false;
                return obj is LayerOffset && Equals((LayerOffset) obj);
            }

            public override int GetHashCode() {
                unchecked {
                    return ((sortingLayerOverride != null ? sortingLayerOverride.GetHashCode() : 0)*397) ^ sortingOrderOffset;
                }
            }

            public static bool operator ==(LayerOffset left, LayerOffset right) {
                return left.Equals(right);
            }

            public static bool operator !=(LayerOffset left, LayerOffset right) {
                return !left.Equals(right);
            }
        }

        /// <summary>
        /// Pairs a model with the material factory used to build its parts, and compares both
        /// fields for equality.
        /// </summary>
        public struct CarData : System.IEquatable<CarData> {
            public readonly CarsSkinModel model;
            public readonly CarMaterialFactory materialFactory;

            public CarData(CarsSkinModel model, CarMaterialFactory materialFactory) {
                this.model = model;
                this.materialFactory = materialFactory;
            }

            public override string ToString() => $"CarData(model: {model}, materialFactory: {materialFactory})";

            public override int GetHashCode() {
                unchecked {
                    var hashCode = 0;
                    hashCode = (hashCode * 397) ^ (!ReferenceEquals(model, null) ? model.GetHashCode() : 0);
                    hashCode = (hashCode * 397) ^ (!ReferenceEquals(materialFactory, null) ? materialFactory.GetHashCode() : 0);
                    return hashCode;
                }
            }

            public bool Equals(CarData other) =>
                model.Equals(other.model) &&
                materialFactory.Equals(other.materialFactory);

            public override bool Equals(object obj) {
                if (ReferenceEquals(null, obj)) return false;
                return obj is CarData && Equals((CarData) obj);
            }

            public static bool operator ==(CarData left, CarData right) => left.Equals(right);

            public static bool operator !=(CarData left, CarData right) => !left.Equals(right);
        }

        /// <summary>
        /// Pairs the parts action produced by CarSprites.Loader, which is invoked on the new
        /// instance, with the prefab to instantiate.
        /// </summary>
        private struct CarToSpawn : System.IEquatable<CarToSpawn> {
            public readonly CarSprites.SpawnCarParts spawnParts;
            public readonly CarSprites prefab;

            public CarToSpawn(CarSprites.SpawnCarParts spawnParts, CarSprites prefab) {
                this.spawnParts = spawnParts;
                this.prefab = prefab;
            }

            public override string ToString() => $"CarToSpawn(spawnParts: {spawnParts}, prefab: {prefab})";

            public override int GetHashCode() {
                unchecked {
                    var hashCode = 0;
                    hashCode = (hashCode * 397) ^ ((object) spawnParts != null ? spawnParts.GetHashCode() : 0);
                    hashCode = (hashCode * 397) ^ (prefab != null ? prefab.GetHashCode() : 0);
                    return hashCode;
                }
            }

            public bool Equals(CarToSpawn other) => spawnParts.Equals(other.spawnParts) && prefab.Equals(other.prefab);

            public override bool Equals(object obj) {
                if (ReferenceEquals(null, obj)) return false;
                return obj is CarToSpawn && Equals((CarToSpawn) obj);
            }

            public static bool operator ==(CarToSpawn left, CarToSpawn right) => left.Equals(right);

            public static bool operator !=(CarToSpawn left, CarToSpawn right) => !left.Equals(right);
        }

        /// <summary>
        /// A static list shared by every display. Each changeLayerOffset call fills it and then
        /// clears it, so no new list is allocated per call.
        /// </summary>
        private static readonly List<Renderer> rendererCache = new List<Renderer>();

        public void Start()
        {
            // When currentCar is none the loop body does not run, so the texts keep their previous
            // title.
            currentCar.subscribe(tracker, maybeCarData => {
                foreach (var data in maybeCarData)
                foreach (var carNameText in carNames)
                    carNameText.text = data.model.binding.title;
            });
            // A loader is requested only when a car is present and showCarSprite holds. Otherwise
            // the chain yields none, and that none is written into loader.currentLoader.
            currentCar
              .zip(showCarSprite, (data, show) => Option.flatten(show.opt(data)))
              .flatMap(maybeCarData => 
                  maybeCarData.map(carData =>
                      carData.model.currentCarParts.parts.map(parts => {
                          // The prefab comes from the model binding, and the parts are loaded with
                          // the UI layer and the car's material factory.
                          var spritesPrefab = carData.model.binding.sprites;
                          return new CarSprites.Loader(new CarSprites.LoaderArgs(
                              parts, Layers.UI.some(), carData.materialFactory
                          )).map(spawnParts => new CarToSpawn(spawnParts, spritesPrefab));
                      })
                  ).extract()
              ).subscribe(gameObject, maybeLoader => loader.currentLoader.value = maybeLoader);
            // true maps to LoadPriority.HIGH and false to NORMAL.
            highPriority.subscribe(gameObject, h => loader.priority.value = h ? LoadPriority.HIGH : LoadPriority.NORMAL);
            loader.itemState.subscribe(gameObject, itemState => {
                // Hack to show loading only when needed so sprites that load fast don't show loading
                foreach (var isLoading in itemState.leftValue) 
                    if (isLoading.value) setLoadingEnabled(true);

                // Existing sprites are destroyed on every state change, including loading states,
                // so the display is empty while a new car loads.
                foreach (var oldSprites in carSprites.value) {
                    Destroy(oldSprites.gameObject);
                    carSprites.value = Option<CarSprites>.None;
                    currentSortingOrderOffset = 0;
                }
                foreach (var rightValue in itemState.rightValue) {
                    // Falls back to this object's own transform when iconParent is not set.
                    var parent = iconParent ? iconParent : transform;
                    var newSprites = Instantiate(rightValue.prefab);
                    rightValue.spawnParts(newSprites);
                    newSprites.transform.SetParent(parent, false);
                    newSprites.gameObject.setLayerRecursively((int) Layers.UI);
                    newSprites.transform.localPosition = (useIconOffset ? (UnityEngine.Vector3) newSprites.uiIconOffset : UnityEngine.Vector3.zero) * scale * newSprites.iconScaleFactor;
                    newSprites.transform.localScale = UnityEngine.Vector3.one * scale * newSprites.iconScaleFactor;
                    setLoadingEnabled(false);
                    refreshLayers(layerOffsetRef.value, newSprites);
                    newSprites.initUi();
                    carSprites.value = newSprites.some();
                }
            });
            // The loader is tracked so that disposing the tracker also disposes it.
            tracker.track(loader);
            // With no sprites spawned nothing happens here, and the new offset is applied at the
            // next spawn instead.
            layerOffsetRef.subscribe(tracker, layerOffset => {
                foreach (var sprites in carSprites.value)
                    refreshLayers(layerOffset, sprites);
            });
        }

        /// <summary>
        /// Passes in the previously applied order offset so that only the difference is added. For
        /// example, going from 3 to 5 adds 2 to every renderer's sortingOrder.
        /// </summary>
        private void refreshLayers(LayerOffset layerOffset, CarSprites sprites) {
            changeLayerOffset(sprites.gameObject, currentSortingOrderOffset, layerOffset);
            currentSortingOrderOffset = layerOffset.sortingOrderOffset;
        }

        /// <summary>
        /// The true argument includes inactive children. The sorting layer is overwritten on every
        /// renderer, while sortingOrder is only shifted relative to its current value.
        /// </summary>
        private static void changeLayerOffset(GameObject go, int previousSortingOrderOffset, LayerOffset layerOffset) {
            go.GetComponentsInChildren(true, rendererCache);
            var sortingLayerId = layerOffset.sortingLayerOverride.id;
            var sortingOrderOffset = -previousSortingOrderOffset + layerOffset.sortingOrderOffset;
            foreach (var childRenderer in rendererCache) {
                childRenderer.sortingLayerID = sortingLayerId;
                childRenderer.sortingOrder += sortingOrderOffset;
            }
            rendererCache.Clear();
        }

        /// <summary>
        /// Subscriptions bound to gameObject instead of the tracker are not part of this disposal.
        /// </summary>
        public void OnDestroy() => tracker.Dispose();

        /// <summary>
        /// Does nothing when the loading option holds no object.
        /// </summary>
        private void setLoadingEnabled(bool enabled) {
            foreach (var loadingGo in loading.value)
                loadingGo.SetActive(enabled);
        }
    }
}
