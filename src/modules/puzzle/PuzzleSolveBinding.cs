/*
 * Builds and runs a Unity UI puzzle screen. Init cuts the puzzle box's texture into a grid of
 * draggable parts, with optional slot outlines, and wires each part's callbacks to a per-cell
 * reactive state. Those states live in a dictionary keyed by grid coordinate. A derived value
 * turns true once every cell is Slotted, which raises the completion event and brightens the
 * backing image. refreshPartVisuals rebuilds each part's parent, transform and sorting order from
 * the states; it runs after construction and after retry resets every cell to Collected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.dispose;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using JetBrains.Annotations;
using AdvancedInspector;
using Assets.modules.code_events.Events;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.unity_serialization;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Assets.modules.puzzle {
  public class PuzzleSolveBinding : MonoBehaviour {
    #region Unity setup

    [SerializeField, NotNull] PuzzlePolylinesBinding polylines;
    [SerializeField, NotNull] DraggablePuzzlePart puzzlePartPrefab;
    [SerializeField, NotNull] RectTransform puzzleZone;
    [SerializeField, NotNull] RectTransform partsContainer;
    [SerializeField, NotNull] RectTransform slottedPartsContainer;
    [SerializeField, NotNull] UIClickForwarder retry;
    [SerializeField, NotNull] RawImage puzzleImage;
    [SerializeField, NotNull] Canvas puzzleImageCanvas;
    [SerializeField, NotNull] PuzzleSolveScreenTutorial tutorialBacking;
    /// <summary>
    /// When this option holds a value, one slot outline mesh is made per cell; when it is empty, no
    /// slots are drawn.
    /// </summary>
    [SerializeField, NotNull] UnityOptionPartSlots partSlotsOpt;

    [Serializable]
    public class UnityOptionPartSlots : UnityOption<PartSlots> {}

    [Serializable]
    public class PartSlots {
      [SerializeField, NotNull] RectTransform _slotsContainer;
      [SerializeField, NotNull] Material _slotMaterial;
      /// <summary>
      /// Wrapped in a Percentage and passed to getPartContour to size each slot outline.
      /// </summary>
      [SerializeField] float _contourSize;

      public RectTransform slotsContainer { get { return _slotsContainer; } }
      public Material slotMaterial { get { return _slotMaterial; } }
      public float contourSize { get { return _contourSize; } }
    }

    /// <summary>
    /// Raised from the per-part callbacks and from the completion subscription; each defaults to
    /// CodeEvent.empty.
    /// </summary>
    [UsedImplicitly, SerializeField, NotNull, CreateDerived]
    CodeEvent[]
      onAnyPiecePickedUp = CodeEvent.empty
    , onAnyPieceMatched = CodeEvent.empty
    , onAnyPieceReleasedWithoutAMatch = CodeEvent.empty
    , onPuzzleCompleted = CodeEvent.empty
    ;

    #endregion

    /// <summary>
    /// Seconds used by the pick-up and release tweens; the slotting move uses a fixed 1 second
    /// instead.
    /// </summary>
    const float ANIMATIONS_DURATION = 0.3f;

    /// <summary>
    /// Sorting orders: slots draw lowest, then slotted parts, and each tray part gets DraggablePart
    /// plus its list index (2, 3, 4, ...) so tray parts never tie.
    /// </summary>
    public enum RenderOrder : byte {
      Slot = 0, SlottedPart = 1,
      DraggablePart = 2
    }

    /// <summary>
    /// NotCollected parts are hidden, Collected parts sit draggable in the tray, and Slotted parts
    /// rest at their grid cell.
    /// </summary>
    public enum PartState : byte {
      NotCollected = 0,
      Collected = 1,
      Slotted = 2
    }

    /**
     * Inner class because traits don't exist.
     */
    public class Init : IDisposable {
      readonly PuzzleSolveBinding backing;
      /// <summary>
      /// Holds the retry and completion subscriptions, released first in Dispose.
      /// </summary>
      readonly DisposableTracker dt = new DisposableTracker();
      readonly List<DraggablePuzzlePart.Init> draggableParts = new List<DraggablePuzzlePart.Init>();
      Option<PuzzleSolveScreenTutorial.Init> tutorialOpt = F.none<PuzzleSolveScreenTutorial.Init>();

      readonly List<Tween> tweens = new List<Tween>();
      /// <summary>
      /// Holds both slot GameObjects and their generated meshes, so Dispose destroys both.
      /// </summary>
      readonly List<Object> slotObjects = new List<Object>();
      /// <summary>
      /// When supplied by the caller, this is the caller's own dictionary, and the part callbacks
      /// and retry write into it.
      /// </summary>
      public readonly Dictionary<Point2D, IRxRef<PartState>> partStates;
      public readonly IRxVal<bool> puzzleCompletionRx;
      /// <summary>
      /// Cell size and the offsets that centre the grid on the zone. For example, a zone 600 high
      /// with 4 rows and 3 columns gives squareEdge 150, width 450, leftPivot 225 and botPivot 300,
      /// so cell (1,2) sits at (-75, 0).
      /// </summary>
      readonly float squareEdge, leftPivot, botPivot;

      public UIClickForwarder retryButton { get { return backing.retry; } }

      /// <summary>
      /// A supplied state dictionary must hold every grid coordinate, because the loops below index
      /// it directly.
      /// </summary>
      public Init(
        PuzzleSolveBinding backing, PuzzleBox puzzleBox,
        Option<Dictionary<Point2D, IRxRef<PartState>>> _partStates
      ) {
        this.backing = backing;

        // If no part states provided, start with all parts of the puzzle as collected.
        partStates = _partStates.fold(() => {
          var parts = F.dict<Point2D, IRxRef<PartState>>();
          for (var x = 0; x < puzzleBox.puzzleColumnCount; x++) {
            for (var y = 0; y < puzzleBox.puzzleRowCount; y++)
              parts.Add(new Point2D(x, y), RxRef.a(PartState.Collected));
          }
          return parts;
        }, partStates => partStates);

        // Maps each cell to an "is Slotted" stream and combines them, so the value is true only
        // when all cells are Slotted.
        puzzleCompletionRx = partStates.Select(item => item.Value.map(s => s == PartState.Slotted))
                                        .traverse(bools => bools.All(b => b));

        // UI
        dt.track(backing.retry.onClick
                         .subscribe(backing.gameObject, delegate {
                           // Running slot tweens are killed first, so a part still flying to its
                           // cell does not keep moving after the reset.
                           foreach (var tween in tweens)
                             tween.Kill();
                           tweens.Clear();

                           for (var x = 0; x < puzzleBox.puzzleColumnCount; x++) {
                             for (var y = 0; y < puzzleBox.puzzleRowCount; y++)
                               partStates[new Point2D(x, y)].value = PartState.Collected;
                           }

                           refreshPartVisuals();
                         })
        );

        // Create parts
        var height = backing.puzzleZone.rect.height;
        // Seeded from puzzleBox.seed when present, otherwise from Rng.nowSeed, so a fixed seed
        // reproduces the same part shapes.
        var partsGenerator = new PuzzlePartsGenerator(
          new Rng(puzzleBox.seed.fold(Rng.nowSeed, seed => new Rng.Seed(seed))),
          puzzleBox.puzzleColumnCount,
          puzzleBox.puzzleRowCount,
          height,
          backing.polylines
        );

        // Cells are square: the edge comes from the zone height, and the grid width follows from
        // it.
        squareEdge = height / puzzleBox.puzzleRowCount;
        var width = squareEdge * puzzleBox.puzzleColumnCount;

        leftPivot = width / 2;
        botPivot = backing.puzzleZone.rect.height / 2;

        backing.puzzleImage.rectTransform.sizeDelta = new Vector2(width, height);
        backing.puzzleImage.texture = puzzleBox.texture;


        for (var x = 0; x < puzzleBox.puzzleColumnCount; x++) {
          for (var y = 0; y < puzzleBox.puzzleRowCount; y++) {
            var partState = partStates[new Point2D(x, y)];

            var slotLocalPos = new Vector2(-leftPivot + x * squareEdge, -botPivot + y * squareEdge);

            var go = Instantiate(backing.puzzlePartPrefab);
            go.renderer.material.mainTexture = puzzleBox.texture;
            go.name = $"part {x}, {y}";

            var rect = (RectTransform) go.transform;
            // Captured once per part and overwritten on each pick-up, so a failed drop returns the
            // part to where it was lifted.
            var startRectPos = rect.anchoredPosition;

            // Iterating the option runs the body once when slots are configured and not at all
            // otherwise.
            foreach (var slotCfg in backing.partSlotsOpt.value) {
              var slotMesh = partsGenerator.getPartContour(x, y, new Percentage(slotCfg.contourSize)).__unsafeGetValue;
              slotObjects.Add(createMeshedGo(
                x, y, "slot",
                slotCfg.slotsContainer,
                slotLocalPos,
                slotMesh,
                slotCfg.slotMaterial,
                (int) RenderOrder.Slot
              ));
              slotObjects.Add(slotMesh);
            }

            var init = new DraggablePuzzlePart.Init(
              go,
              new Point2D(x, y),
              partsGenerator.getPartInset(x, y).__unsafeGetValue,
              slotLocalPos,
              backing.puzzleZone,
              squareEdge,
              delegate { // onSlotted
                partState.value = PartState.Slotted;

                rect.SetParent(backing.slottedPartsContainer);
                // Moves the part into the slotted container and tweens it to its cell with an
                // OutBack overshoot; the tween is kept so retry can kill it.
                tweens.Add(rect.DOLocalMove(slotLocalPos, 1).SetEase(Ease.OutBack));

                backing.onAnyPieceMatched.invoke();
              },
              delegate { // onPicked
                startRectPos = rect.anchoredPosition;
                // Undoes the tray look (45 degree turn, half scale) while dragging, and the first
                // pick-up ends any running tutorial.
                rect.DORotateQuaternion(Quaternion.Euler(0, 0, 0), ANIMATIONS_DURATION);
                rect.DOScale(Vector3.one, ANIMATIONS_DURATION);
                foreach (var tutorial in tutorialOpt) {
                  tutorial.finishTutorial();
                  tutorialOpt = Option<PuzzleSolveScreenTutorial.Init>.None;
                }

                backing.onAnyPiecePickedUp.invoke();
              },
              delegate { // onReleaseWithoutSlot
                // Returns the part to its pick-up position and restores the tray rotation and half
                // scale.
                rect.DOAnchorPos(startRectPos, ANIMATIONS_DURATION);
                rect.DORotateQuaternion(Quaternion.Euler(0, 0, 45), ANIMATIONS_DURATION);
                rect.DOScale(new Vector3(0.5f, 0.5f, 1), ANIMATIONS_DURATION);

                backing.onAnyPieceReleasedWithoutAMatch.invoke();
              }
            );

            draggableParts.Add(init);
          }
        }

        // The shuffled order sets each tray part's sorting order and decides which part the
        // tutorial points at.
        draggableParts.Shuffle();

        // Refresh visual state on all parts.
        refreshPartVisuals();

        // Only run tutorial if no parts are slotted.
        if (this.partStates.Count(state => state.Value.value == PartState.Slotted) == 0) {
          ASync.NextFrame(delegate {
            tutorialOpt = draggableParts
              .find(puzzlePart => partStates[puzzlePart.coordinate].value == PartState.Collected)
              .map(collectedButNotSlotted => new PuzzleSolveScreenTutorial.Init(
                backing.tutorialBacking,
                collectedButNotSlotted.backing
              ));
          });
        }

        // On completion, the image canvas moves to sorting order 1, in front, and the image turns
        // opaque; otherwise it sits at -1, behind, with alpha 50 of 255.
        dt.track(puzzleCompletionRx.subscribe(backing.gameObject, delegate(bool isComplete) {
          if (isComplete) backing.onPuzzleCompleted.invoke();

          backing.puzzleImageCanvas.sortingOrder = isComplete ? 1 : -1;

          backing.puzzleImage.color = isComplete ? Color.white : (Color) new Color32(255, 255, 255, 50);
        }));
      }

      /**
       * Positions and render order the parts depending on their state.
       */
      void refreshPartVisuals() {
        // The loop index, taken after the shuffle, gives each tray part a distinct sorting order.
        for (var i = 0; i < draggableParts.Count; i++) {
          var puzzlePart = draggableParts[i];
          var partState = partStates[puzzlePart.coordinate];
          var isNotCollected = partState.value == PartState.NotCollected;

          puzzlePart.backing.gameObject.SetActive(!isNotCollected);

          if (isNotCollected) continue;

          var isCollected = partState.value == PartState.Collected;

          puzzlePart.invisibleUiClickEventsReceiver.enabled = isCollected;
          puzzlePart.glow.gameObject.SetActive(isCollected);

          var rect = (RectTransform) puzzlePart.backing.transform;

          if (isCollected) {
            rect.SetParent(backing.partsContainer);
            // All Collected parts stack at the tray origin, turned 45 degrees with a zero pivot
            // and half scale.
            rect.localPosition = Vector3.zero;
            rect.rotation = Quaternion.Euler(0, 0, 45);
            rect.pivot = Vector2.zero;
            rect.localScale = new Vector2(0.5f, 0.5f);

            puzzlePart.setSortingOrder((int) RenderOrder.DraggablePart + i);
          }
          else if (partState.value == PartState.Slotted) {
            rect.SetParent(backing.slottedPartsContainer);
            // Uses the same cell formula as slotLocalPos in the constructor, so slotted parts land
            // on their slots.
            rect.localPosition =
              new Vector2(-leftPivot + puzzlePart.coordinate.x * squareEdge, -botPivot + puzzlePart.coordinate.y * squareEdge);
            rect.localScale = Vector3.one;

            puzzlePart.setSortingOrder((int) RenderOrder.SlottedPart);
          }
        }
      }

      public void Dispose() {
        // Subscriptions go first, then tweens, slots, part objects and the tutorial, each list
        // being cleared after its objects are destroyed.
        dt.Dispose();
        foreach (var tween in tweens)
          tween.Kill();
        tweens.Clear();
        foreach (var slotObject in slotObjects)
          Destroy(slotObject);
        slotObjects.Clear();
        foreach (var part in draggableParts)
          Destroy(part.backing.gameObject);
        draggableParts.Clear();
        foreach (var tutorial in tutorialOpt) {
          tutorial.finishTutorial();
          tutorialOpt = Option<PuzzleSolveScreenTutorial.Init>.None;
        }
      }

      /// <summary>
      /// Creates a UI-layer GameObject named like "slot 2, 3" under parent at localPos, drawing the
      /// given mesh and material at the given sorting order.
      /// </summary>
      static GameObject createMeshedGo(
        int x, int y, string namePrefix, Transform parent, Vector2 localPos,
        Mesh mesh, Material material, int sortingOrder
      ) {
        var go = new GameObject($"{namePrefix} {x}, {y}", typeof(RectTransform));
        go.layer = (int) unity_setting_handles.Layers.UI;
        go.transform.SetParent(parent);
        go.transform.localPosition = localPos;
        go.transform.localScale = Vector3.one;

        var renderer = go.AddComponent<MeshRenderer>();
        renderer.material = material;
        renderer.sortingOrder = sortingOrder;

        var filter = go.AddComponent<MeshFilter>();
        filter.mesh = mesh;
        return go;
      }
    }
  }
}
