/*
 * Runs a drag-and-drop matching mini game in which each car sits on a shape and must be dropped
 * onto its own hole, where a darkened silhouette copy of the car is shown. The MonoBehaviour only
 * holds scene references and outward events, while the nested Init screen does the work. Its
 * constructor wires the banner, quit and replay inputs, shuffles the parts, spawns one car per
 * part and then polls the mouse every frame. A click picks the nearest unslotted car, dragging
 * moves it, and release either snaps it into its hole or tweens it back to its shape. The list of
 * unslotted cars and the running return tweens are the state these handlers share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AdvancedInspector;
using Assets.Code.Cars;
using Assets.Code.Cars.Customizable;
using Assets.Code.Screens;
using Assets.Code.Screens.enums;
using Assets.Code.Screens.Events;
using Assets.modules.code_events.Events;
using DG.Tweening;
using JetBrains.Annotations;
using Spine.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using com.beltelor.LORVARELGame.Data;
using com.beltelor.LORVARELLib.Collection;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Data.typeclasses;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.unity_serialization;
using com.beltelor.LORVARELLib.validations;
using com.beltelor.LORVARELLib.Reactive;
using System.Collections.Immutable;

namespace Assets.Code.MiniGames {
	public class MatchShapesScreenBinding : ScreenBehaviour {
	
		/// <summary>
		/// Turns the mouse position into a world point on the plane of the cars.
		/// </summary>
		[SerializeField, NotNull]
		private Camera _camera;
	
		[SerializeField, NotNull, Help(HelpType.Info, "Enabled if banner is showing.")]
		private GameObject bannerSpacer;
		
		/// <summary>
		/// Shape and hole pairs; Init reshuffles them and puts one car on each pair it uses.
		/// </summary>
		[SerializeField, NotNull, NonEmpty]
		private HoleAndShape[] _parts;

		[SerializeField]
		private Color _silhouetteMainColor;
		/// <summary>
		/// Cloned per mesh material on each silhouette, so changing one silhouette never touches
		/// the shared asset.
		/// </summary>
		[SerializeField, NotNull]
		private Material _silhouetteMaterial;

		[SerializeField, NotNull, Help(HelpType.Info, "Button that will go back to main screen when clicked")]
		private UnityOptionUIClickForwarder quitButton;
	
		[SerializeField, NotNull, Help(HelpType.Info, "Button that will reload mini game when clicked")]
		private UIClickForwarder replayButton;
		
		[SerializeField, NotNull, CreateDerived]
		private CodeEvent[] onAnyShapeDragStarted = CodeEvent.empty;
		[SerializeField, NotNull, CreateDerived]
		private CodeEvent[] onAnyShapeMatchedIntoSlot = CodeEvent.empty;
		[SerializeField, NotNull, CreateDerived]
		private CodeEvent[] onAnyShapeMismatchedIntoSlot = CodeEvent.empty;
		[SerializeField, NotNull, CreateDerived]
		private CodeEvent[] onAnyShapeEndedNotOnASlot = CodeEvent.empty;
		[SerializeField, NotNull, CreateDerived]
		private CodeEvent[] onAnyShapeReturnedToStartPosition = CodeEvent.empty;
		[SerializeField, NotNull, CreateDerived, Help(HelpType.Info, "Emitted when all the slots have been filled.")]
		private CodeEvent[] allSlotsFilled = CodeEvent.empty;

		/// <summary>
		/// Ties a spawned car to its part and its silhouette, and caches the car's renderers so its
		/// sorting order can be shifted as one unit.
		/// </summary>
		struct DraggableCar {
			/// <summary>
			/// Lifts a car above the other cars while it is dragged or returning; each add is later
			/// undone by a matching subtract.
			/// </summary>
			public const int SORTING_ORDER_CHANGE = 100; 
			public readonly HoleAndShape holeAndShape;
			public readonly Transform carTransform;
			public readonly CarSprites silhouette;
			private readonly ImmutableList<SpriteRenderer> spriteRenderers;
			private readonly ImmutableList<MeshRenderer> meshRenderers;

			public DraggableCar(CarSprites car, HoleAndShape holeAndShape, Color silhouetteMainColor, Material silhouetteMaterial) {
				this.holeAndShape = holeAndShape;
				// The renderers are collected after spawnCarParts has run, so the spawned parts
				// are included.
				spriteRenderers = car.gameObject.GetComponentsInChildren<SpriteRenderer>().ToImmutableList();
				meshRenderers = car.gameObject.GetComponentsInChildren<MeshRenderer>().ToImmutableList();
				carTransform = car.transform;

				silhouette = createCarSilhouette(car, holeAndShape.hole.transform, silhouetteMainColor, silhouetteMaterial);
			}

			public void addSortingOrder(int sortingOrder) {
				foreach (var spriteRenderer in spriteRenderers) {
					spriteRenderer.sortingOrder += sortingOrder;
				}

				foreach (var meshRenderer in meshRenderers) {
					meshRenderer.sortingOrder += sortingOrder;
				}
			}

			/// <summary>
			/// Makes a frozen, recoloured copy of the car under the hole; with worldPositionStays
			/// false the copy keeps the car's local scale and ends up centred on the hole.
			/// </summary>
			private static CarSprites createCarSilhouette(CarSprites car, Transform parent, Color silhouetteMainColor, Material silhouetteMaterial) {
				var instance = Instantiate(
					car,
					parent,
					worldPositionStays: false
				);
				instance.transform.localPosition = Vector3.zero;

				var skeletonAnimations = instance.GetComponentsInChildren<SkeletonAnimation>();
				// Running one update and late update poses the skeleton before it is disabled, so
				// the silhouette keeps a still pose instead of animating.
				foreach (var skeletonAnimation in skeletonAnimations) {
					skeletonAnimation.Update();
					skeletonAnimation.LateUpdate();
					skeletonAnimation.enabled = false;
				}
			
				var spriteRenderers = instance.GetComponentsInChildren<SpriteRenderer>();
				foreach (var spriteRenderer in spriteRenderers) {
					spriteRenderer.color = silhouetteMainColor;
					spriteRenderer.material = silhouetteMaterial;
					// Lowering the order by 20 keeps the silhouette drawn beneath a car that is
					// snapped on top of it.
					spriteRenderer.sortingOrder -= 20;
				}

				var meshRenderers = instance.GetComponentsInChildren<MeshRenderer>();
				foreach (var meshRenderer in meshRenderers) {
					// Clone material instance, since Renderer.material returns instance, but does not clone it
					var materials = meshRenderer.materials.map(origMaterial => {
						var material = Instantiate(silhouetteMaterial);
						material.mainTexture = origMaterial.mainTexture;
						return material;
					});
					meshRenderer.materials = materials;

					meshRenderer.material.color = silhouetteMainColor;
					meshRenderer.sortingOrder -= 20;
				}

				var particleSystems = instance.GetComponentsInChildren<ParticleSystem>();
				foreach (var particleSystem in particleSystems) {
					particleSystem.Stop();
				}

				return instance;
			}
		}
		
		public class Init : DefaultScreen {
		
			private const float SNAP_BACK_TIME = 0.3f;
			private const float SNAP_IN_TIME = 0.1f;
			/// <summary>
			/// Squared so it can be compared with sqrMagnitude without a square root: 15 * 15 =
			/// 225, so a point counts as near when it is within 15 world units.
			/// </summary>
			private const float SQR_TOLERANCE = 15 * 15;
			
			private readonly MatchShapesScreenBinding backing;
			private readonly List<DraggableCar> unslottedShapes;
			/// <summary>
			/// Holds the tween of each car flying back after a failed drop; its OnKill removes the
			/// entry, so an entry exists only while that tween is alive.
			/// </summary>
			private readonly Dictionary<Transform, Tweener> returnTweeners = new Dictionary<Transform, Tweener>();
			private Option<DraggableCar> draggedShapeOpt = F.none<DraggableCar>();

			public override Option<IScreenAssociatedScene> associatedScene { get; }
			public override bool useBackground => false;

			private Init(NonEmpty<ImmutableList<CarBinding>> cars, MatchShapesScreenBinding backing,
				IObserver<ScreenEvent> eventStream, RuntimeSceneRefWithComponent<MatchShapesScreenBinding> sceneRef,
				LoadingCoverBinding.Init loading, IRxVal<bool> bannerIsShowing,
				CarMaterialFactory carMaterialFactory
			) : base(ScreensEnum.MiniGameMatchShapes) {
				this.backing = backing;
				associatedScene = F.some<IScreenAssociatedScene>(new ScreenAssociatedScene(sceneRef));
				
				// Tied to the backing object, so this subscription and the ones below end when the
				// scene object goes away.
				bannerIsShowing.subscribe(backing.gameObject, backing.bannerSpacer.SetActive);

				foreach (var quitBtn in backing.quitButton.value)
					quitBtn.onClick.subscribe(
						backing.gameObject,
						_ => eventStream.push(ScreenEventBackClicked.default_)
					);
				// Replay shows the loading cover, leaves this screen, reloads the scene in single
				// mode and then pushes a fresh Init built on the new binding with the same
				// arguments.
				backing.replayButton.onClick.subscribe(backing.gameObject, _ => {
					loading.startedLoading(false);
					eventStream.push(ScreenEventBackClicked.default_);
					sceneRef.load(LoadSceneMode.Single).onComplete(binding => {
						eventStream.push(new ScreenEventChangeToScreen(
							new Init(cars, binding, eventStream, sceneRef, loading, bannerIsShowing, carMaterialFactory)));
						loading.finishedLoading();
					});
				});

				gameObject = backing.gameObject;

				var rng = Rng.now;
				var parts = shuffle(backing._parts.ToImmutableList().toNonEmpty().get.a, ref rng).toNonEmpty().get;
				// With more cars than parts, a random subset the size of the parts is taken;
				// otherwise every car is used and zip stops at the shorter list.
				var c = cars.a.Count > parts.a.Count
					? cars.a.takeRandomly(parts.a.Count, ref rng).toNonEmpty().get
					: cars;
				
				unslottedShapes =
					c.a.OrderBySafe(_ => rng.nextInt(ref rng))
						.zip(parts.a)
						.Select(tpl => {
							if (Log.d.isDebug()) Log.d.debug(tpl.ToString());
							
							var carSprites = Instantiate(
								tpl._1.sprites,
								tpl._2.shape.transform,
								false
							);
							// Parts must be spawned before the DraggableCar is built, since that
							// constructor caches renderers and clones the car as the silhouette.
							carSprites.spawnCarParts(new CarSprites.LoaderArgs(
								carSprites.defaultCarParts(),
								F.none<UnityLayer>(),
								carMaterialFactory
							));
							carSprites.transform.localPosition = Vector3.zero;
							carSprites.applyIconScale();
							
							return new DraggableCar(
								carSprites,
								tpl._2,
								backing._silhouetteMainColor,
								backing._silhouetteMaterial
							);
						}).ToList();
				
				var firstShape = unslottedShapes[0];
				// Only the first car's depth is used, so every car is taken to lie at that depth;
				// for example, a camera at z -10 and cars at z 0 give 10.
				var distanceFromCamera = firstShape.carTransform.position.z - backing._camera.transform.position.z;
				ASync.EveryFrame(backing.gameObject, () => {
					var mousePos = backing._camera.ScreenToWorldPoint(new Vector3(
						Input.mousePosition.x,
						Input.mousePosition.y,
						distanceFromCamera
					));
					
					if (Input.GetKeyDown(KeyCode.Mouse0)) {
						onMouseClick(mousePos);
					}

					// Dragging and release are handled only while a car is held, so a release with
					// nothing picked does nothing.
					if (draggedShapeOpt.isSome) {
						var draggedShape = draggedShapeOpt.__unsafeGetValue;
						onMouseDrag(mousePos, draggedShape);
						
						if (Input.GetKeyUp(KeyCode.Mouse0)) {
							onMouseUp(parts, draggedShape);
						}
					}
					
					return true;
				});
			}

			public static Either<ErrorMsg, MatchShapesScreenBinding.Init> create(
				NonEmpty<ImmutableList<CarBinding>> cars, MatchShapesScreenBinding backing,
				IObserver<ScreenEvent> eventStream,
				RuntimeSceneRefWithComponent<MatchShapesScreenBinding> sceneRef,
				LoadingCoverBinding.Init loading,
				IRxVal<bool> bannerIsShowing,
				CarMaterialFactory carMaterialFactory
			) {
				// Yields the validation error when the car count does not fit the number of parts,
				// otherwise the constructed screen.
				return MiniGamesScreen
					.validate(MiniGamesScreen.MiniGameType.MatchShapes, cars, backing._parts.Length)
					.toLeft(() => new MatchShapesScreenBinding.Init(cars, backing, eventStream, sceneRef, loading,
						bannerIsShowing, carMaterialFactory));
			}

			public override GameObject gameObject { get; }
			
			private void onMouseClick(Vector3 mousePos) {
				// The loop body runs at most once, for the nearest car within tolerance.
				foreach (var draggable in getClickedShape(unslottedShapes, SQR_TOLERANCE, mousePos)) {
					// A car clicked while still flying back has its tween killed, and the sorting
					// lift its completion would have removed is removed here, so the car carries
					// exactly one lift while held.
					foreach (var returnTweener in returnTweeners.get(draggable.carTransform)) {
						returnTweener.Kill();
						draggable.addSortingOrder(-DraggableCar.SORTING_ORDER_CHANGE);
					}
					
					draggedShapeOpt = draggable.some();
					// Removal matches struct field values, so the held car leaves the list until a
					// failed drop adds it back.
					unslottedShapes.Remove(draggable);
					
					draggable.addSortingOrder(DraggableCar.SORTING_ORDER_CHANGE);

					draggable.holeAndShape.shape.onShapeDragStarted();
					backing.onAnyShapeDragStarted.invoke();
				}
			}

			private static void onMouseDrag(Vector3 mousePos, DraggableCar draggedShape) {
				draggedShape.carTransform.position = mousePos;
			}

			private static float sqrDistanceBetween(DraggableCar draggedShape, HoleAndShape part) => 
				(draggedShape.carTransform.position - part.hole.transform.position).sqrMagnitude;
			
			private void onMouseUp(NonEmpty<ImmutableList<HoleAndShape>> parts, DraggableCar draggedShape) {
				// Finds the nearest hole and keeps it only within tolerance; for example, a car 12
				// units from its hole (144 ≤ 225) counts as released on it, at 16 units (256) on
				// none.
				var distanceDetails = parts.a.minBy(Comparable.float_, part => sqrDistanceBetween(draggedShape, part));
				distanceDetails = distanceDetails.filter(part => sqrDistanceBetween(draggedShape, part) <= SQR_TOLERANCE);
				var wasReleasedOnHoleOpt = distanceDetails.map(a => a.hole);
				
				if (wasReleasedOnHoleOpt.exists(draggedShape.holeAndShape.hole))
					onSlotted(draggedShape);
				else
					onSlotFailure(draggedShape, wasReleasedOnHoleOpt);
				// The slotted car was removed on click and is not re-added, so the list empties
				// only when the last car is placed correctly.
				if (unslottedShapes.isEmpty())
					backing.allSlotsFilled.invoke();

				draggedShapeOpt = draggedShapeOpt.none;
			}

			private void onReturnToStartPosition(DraggableCar draggedShape) {
				onShapeSlottedIntoOriginalOrDestinationPlace(draggedShape);
				
				draggedShape.holeAndShape.shape.onShapeReturnedToStartPosition();
				backing.onAnyShapeReturnedToStartPosition.invoke();
			}

			private void onSlotFailure(DraggableCar draggableCar, Option<Hole> releasedOnHole) {
				// Re-adding right away lets the player grab the car again while it is still
				// tweening back.
				unslottedShapes.Add(draggableCar);
				
				if (releasedOnHole.isSome) {
					releasedOnHole.__unsafeGetValue.onShapeMismatchedIntoSlot();
					draggableCar.holeAndShape.shape.onShapeMismatchedIntoSlot();
					backing.onAnyShapeMismatchedIntoSlot.invoke();
				} else {
					draggableCar.holeAndShape.shape.onShapeDragEndedNotOnASlot();
					backing.onAnyShapeEndedNotOnASlot.invoke();
				}
				
				var tweener = draggableCar.carTransform.DOMove(
					draggableCar.holeAndShape.shape.transform.position,
					SNAP_BACK_TIME
				).SetEase(Ease.InQuad).OnComplete(
					() => onReturnToStartPosition(draggableCar)
				).OnKill(
					() => returnTweeners.Remove(draggableCar.carTransform)
				);
				// Stored so a click during the return can kill it.
				returnTweeners[draggableCar.carTransform] = tweener;
			}

			private static void onShapeSlottedIntoOriginalOrDestinationPlace(DraggableCar draggedShape) {
				draggedShape.addSortingOrder(-DraggableCar.SORTING_ORDER_CHANGE);
			}

			private void onSlotted(DraggableCar draggedShape) {
				onShapeSlottedIntoOriginalOrDestinationPlace(draggedShape);
				
				draggedShape.holeAndShape.shape.onShapeMatchedIntoSlot();
				draggedShape.holeAndShape.hole.onShapeMatchedIntoSlot();
				backing.onAnyShapeMatchedIntoSlot.invoke();
				
				// The silhouette shrinks to nothing over 0.5 s and is then hidden, since the car
				// now covers the hole.
				draggedShape.silhouette.transform.DOScale(0f, 0.5f).SetEase(Ease.OutExpo).OnComplete(
					() => draggedShape.silhouette.gameObject.SetActive(false)
				);
				var initialScale = draggedShape.carTransform.localScale;
				// The car snaps to the hole in 0.1 s and then pulses to 1.1 times its scale and
				// back, as two 0.05 s yoyo loops ending at the initial scale.
				DOTween.Sequence().Append(
					draggedShape.carTransform.DOMove(
						draggedShape.holeAndShape.hole.transform.position, SNAP_IN_TIME
					).SetEase(Ease.InQuad)
				).AppendCallback(() => draggedShape.carTransform.DOScale(initialScale*1.1f, 0.05f).SetLoops(2, LoopType.Yoyo));
			}

			/// <summary>
			/// Keeps only cars within tolerance, paired with their squared distance, and returns
			/// the nearest; for example, cars at squared distances 100 and 144 give the first, and
			/// none is found when all exceed 225.
			/// </summary>
			private static Option<DraggableCar> getClickedShape(IEnumerable<DraggableCar> draggableShapes, float sqrTolerance, Vector3 mousePos) {
				var distanceDetails =
					draggableShapes.collect(dc => {
						var delta = dc.carTransform.position - mousePos;
						return delta.sqrMagnitude <= sqrTolerance ? F.t(dc, delta.sqrMagnitude).some() : Option<Tpl<DraggableCar, float>>.None;
					}).minBy(Comparable.float_, tpl => tpl._2);
				return distanceDetails.map(tpl => tpl._1);
			}
			
			/// <summary>
			/// Rebuilds the list through shuffleTuplePairs, taking each pair apart into shape and
			/// hole and joining the results as new HoleAndShape values, driven by the shared rng.
			/// </summary>
			private static ImmutableList<HoleAndShape> shuffle(ICollection<HoleAndShape> pieces, ref Rng rng) =>
				pieces.shuffleTuplePairs(ref rng,
					a => a.shape, a => a.hole,
					(shape, hole) => new HoleAndShape(shape, hole));
		}
	}
}
