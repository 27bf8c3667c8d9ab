/*
 * Lets a puzzle piece be dragged with the left pointer button and dropped into its slot. The
 * MonoBehaviour only relays Unity drag callbacks through private events. The nested Init
 * subscribes to those events, assigns the mesh, and tracks the slot rectangle, the sorting order
 * and the glow. On drag start it raises the piece and hides the glow. On drop it either reports a
 * slot and disables the click receiver, or reports a miss and restores the saved order and glow.
 */
using System;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;

namespace Assets.modules.puzzle {
  public class DraggablePuzzlePart : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler {
    [NotNull, SerializeField, FormerlySerializedAs("glowCanvas")] Canvas _glowCanvas;
    [NotNull, SerializeField] Renderer _renderer;
    public Canvas glowCanvas => _glowCanvas;
    public Renderer renderer => _renderer;

    #pragma warning disable 67
    /// <summary>
    /// Raised only by the three interface methods below; Init, as a nested class, can subscribe to
    /// these private events.
    /// </summary>
    event Action<PointerEventData> onBeginDrag, onEndDrag, onDrag;
    #pragma warning restore 67

    public void OnBeginDrag(PointerEventData eventData) => onBeginDrag?.Invoke(eventData);
    public void OnEndDrag(PointerEventData eventData) => onEndDrag?.Invoke(eventData);
    public void OnDrag(PointerEventData eventData) => onDrag?.Invoke(eventData);

    public class Init : IDisposable {
      public readonly DraggablePuzzlePart backing;
      public readonly Point2D coordinate;
      public readonly InvisibleUIClickEventsReceiver invisibleUiClickEventsReceiver;
      public Canvas glow => backing._glowCanvas;
      Option<int> startSortingOrder = Option<int>.None;
      
      readonly RectTransform rectTransform;
      readonly RectTransform puzzleZone;
      readonly Rect slotArea;
      readonly Action onDragStarted;
      readonly Action onDragEndedWithoutAMatch;
      Action onSlotted;
      
      public Init(
        DraggablePuzzlePart backing, Point2D partCoordinate, Mesh mesh, Vector2 slotPosition, 
        RectTransform puzzleZone, float size, Action onSlotted, Action onDragStarted, Action onDragEndedWithoutAMatch
      ) {
        this.backing = backing;
        coordinate = partCoordinate;

        this.puzzleZone = puzzleZone;
        this.onSlotted = onSlotted;
        this.onDragStarted = onDragStarted;
        this.onDragEndedWithoutAMatch = onDragEndedWithoutAMatch;

        backing.gameObject.EnsureComponent<MeshFilter>().mesh = mesh;
        invisibleUiClickEventsReceiver = backing.gameObject.EnsureComponent<InvisibleUIClickEventsReceiver>();
        rectTransform = (RectTransform) backing.transform;

        // Square of side size centred on slotPosition; for example, slot (50, 50) with size 20
        // gives a rect from (40, 40) to (60, 60).
        slotArea = new Rect(slotPosition - Vector2.one * (size / 2f), Vector2.one * size);

        backing.onBeginDrag += onBeginDrag;
        backing.onEndDrag += onEndDrag;
        backing.onDrag += onDrag;
      }

      public void setSortingOrder(int sortingOrder) {
        backing._renderer.sortingOrder = sortingOrder;
        // One below the renderer, so the glow canvas sorts behind the piece it outlines.
        backing._glowCanvas.sortingOrder = sortingOrder - 1;
      }
      
      void onBeginDrag(PointerEventData eventData) {
        if (eventData.button == PointerEventData.InputButton.Left) {
          onDragStarted();
          // Remembered so that a drop outside the slot can put the piece back at its previous
          // depth.
          startSortingOrder = backing._renderer.sortingOrder.some();
          // While dragged, the piece draws at order 2, above the order 1 given to slotted pieces.
          backing._renderer.sortingOrder = 2;
          backing._glowCanvas.enabled = false;
        }
      }

      void onEndDrag(PointerEventData eventData) {
        if (eventData.button == PointerEventData.InputButton.Left) {
          // The piece position is converted into puzzleZone local space, because slotArea is
          // expressed in those coordinates.
          if (slotArea.Contains(puzzleZone.InverseTransformPoint(rectTransform.position))) {
            onSlotted();
            invisibleUiClickEventsReceiver.enabled = false;
            backing._renderer.sortingOrder = 1;
          }
          else {
            onDragEndedWithoutAMatch();
            // Runs only when a start order was saved; clearing it afterwards stops a later drop
            // from reusing a stale value.
            foreach (var ss in startSortingOrder) backing._renderer.sortingOrder = ss;
            startSortingOrder = Option<int>.None;
            backing._glowCanvas.enabled = true;
          }
        }
      }
      
      void onDrag(PointerEventData eventData) {
        if (eventData.button == PointerEventData.InputButton.Left) {
          var vec = eventData.screenPointToLocalPointInRectangle((RectTransform) rectTransform.parent);
          // Moves the piece so its origin sits half its width to the left of the pointer, in the
          // parent's local space.
          rectTransform.localPosition = new Vector2(vec.x - rectTransform.sizeDelta.x/2, vec.y);
        }
      }

      /// <summary>
      /// Detaches all three handlers so the component no longer drives this Init, and drops the
      /// slot callback.
      /// </summary>
      public void Dispose() {
        onSlotted = null;
        backing.onBeginDrag -= onBeginDrag;
        backing.onEndDrag -= onEndDrag;
        backing.onDrag -= onDrag;
      }
    }
  }
}
