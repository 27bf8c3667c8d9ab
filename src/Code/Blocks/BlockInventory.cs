/*
 * Shows the owned block types as slots in a paging carousel, each slot with a live count. Init
 * pre-creates defaultSlotCount empty slots and wires the next and previous buttons to page the
 * carousel. Whichever slot is current in the carousel becomes the selected block type. addBlocks
 * gives each new type a slot, reusing pre-created slots first, and then raises its count.
 * consumeBlocks lowers a count only when it is large enough. Every subscription goes into one
 * DisposableTracker, which Dispose releases.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.beltelor.LORVARELLib.Collection;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.dispose;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Blocks {
  public class BlockInventory : MonoBehaviour {
    [SerializeField, NotNull] BlockInventoryCarousel slotCarousel;

    [SerializeField, NotNull] UIClickForwarder next;
    [SerializeField, NotNull] UIClickForwarder previous;
    [SerializeField, NotNull] BlockInventorySlot slotPrefab;

    /// <summary>
    /// Clamped to int before the slots are created, so very large values cannot overflow the count.
    /// </summary>
    [SerializeField] uint defaultSlotCount = 3;

    /// <summary>
    /// Pairs a type's reactive count with the slot view that displays it.
    /// </summary>
    struct SlotData {
      public readonly IRxRef<uint> amountOfItem;

      public readonly BlockInventorySlot slotView;

      public SlotData(IRxRef<uint> amountOfItem, BlockInventorySlot slotView) {
        this.amountOfItem = amountOfItem;
        this.slotView = slotView;
      }
    }

    public class Init : IDisposable {
      readonly BlockInventory backing;
      readonly List<BlockInventorySlot> initialFreeSlots;
      readonly DisposableTracker dt = new DisposableTracker();

      readonly IRxRef<Option<BlockType>> _currentlySelectedBlockType =
        RxRef.a(Option<BlockType>.None);

      public IRxVal<Option<BlockType>> currentlySelectedBlockType {
        get { return _currentlySelectedBlockType; }
      }

      public Init(BlockInventory backing) {
        this.backing = backing;

        void subscribeToDirectionClick(
          IObservable<Unit> directionClick, Act<BlockInventoryCarousel> onDirectionClick
        ) => directionClick.subscribe(dt, _ => onDirectionClick(backing.slotCarousel));

        // init some free slots, this also initializes all the things for
        // individual slots ( onClick subscription )

        initialFreeSlots = Enumerable2
          .fromImperative(backing.defaultSlotCount.toIntClamped(), a => initializeNewSlot())
          .ToList();

        subscribeToDirectionClick(backing.next.onClick, carousel => carousel.nextPage());
        subscribeToDirectionClick(backing.previous.onClick, carousel => carousel.prevPage());

        // Slots that have no type yet leave the selection unchanged, because their type Option is
        // empty.
        backing.slotCarousel.currentElement.subscribe(
          dt, slotOpt => {
            foreach (var slot in slotOpt) {
              _currentlySelectedBlockType.value = slot.type;
            }
          }
        );
      }

      /// <summary>
      /// Clicking the slot pages the carousel to the index captured here. The third slot created
      /// gets index 2. That index is fixed when the slot is made.
      /// </summary>
      BlockInventorySlot initializeNewSlot() {
        var slot = backing.slotPrefab.clone(parent: backing.slotCarousel.transform);
        backing.slotCarousel.editElements(elements => elements.Add(slot), false);
        // inside edit elements, elementsCount hasn't been updated 
        // because it is being edited on previous line
        int itemAddedToPage = backing.slotCarousel.elementsCount - 1;

        slot.clickedOn.subscribe(
          dt,
          blockTypeOpt => { backing.slotCarousel.setPageAnimated(itemAddedToPage); }
        );

        return slot;
      }

      /// <summary>
      /// Pre-created slots are handed out in creation order. With defaultSlotCount 3, the first
      /// three types reuse them and a fourth type creates a new slot.
      /// </summary>
      BlockInventorySlot getSlotView() {
        if (initialFreeSlots.isEmpty())
          return initializeNewSlot();

        var first = initialFreeSlots.First();
        initialFreeSlots.Remove(first);
        return first;
      }

      /// <summary>
      /// Does nothing for a type that has no slot. Otherwise it finds the slot's index in the
      /// carousel's element list, animates to that page and marks the type as selected.
      /// </summary>
      void setFocusToBlockType(BlockType type) {
        foreach (var slotData in getSlotData(type)) {
          backing.slotCarousel.editElements(
            elements => {
              int indexOfItem = elements.IndexOf(slotData.slotView);
              backing.slotCarousel.setPageAnimated(indexOfItem);
            },
            true
          );
          _currentlySelectedBlockType.value = slotData.slotView.type;
        }
      }

      readonly Dictionary<BlockType, SlotData> blocksOwned = 
        new Dictionary<BlockType, SlotData>();

      Option<SlotData> getSlotData(BlockType type) => blocksOwned.get(type);

      /// <summary>
      /// A new type starts at 0 and its label follows the count through the subscription. The entry
      /// is added before setFocusToBlockType runs, because focusing looks the type up in
      /// blocksOwned and would find nothing otherwise. After that the amount is added, so a first
      /// addBlocks(type, 5) leaves the count at 5.
      /// </summary>
      public void addBlocks(BlockType type, uint amount) {
        getSlotData(type).getOrElse(
          () => {
            var slotData = new SlotData(RxRef.a(0u), getSlotView());
            slotData.slotView.setBlockType(type);
            slotData.amountOfItem.subscribe(
              dt, slotData.slotView.setBlockAmount
            );
            blocksOwned.Add(type, slotData);
            
            setFocusToBlockType(type);
            return slotData;
          }
        ).amountOfItem.value 
          += amount; 
      }

      // returns whether there were enough blocks to consume
      public bool consumeBlocks(BlockType type, uint amount) =>
        getSlotData(type).fold(
          false, 
          (slotData) => {
            // With a count of 5, consuming 3 leaves 2 and returns true. Consuming 6 returns false
            // and leaves 5. An unknown type returns false.
            bool hasEnoughBlocksOfThisType = slotData.amountOfItem.value >= amount;
            if (hasEnoughBlocksOfThisType) 
              slotData.amountOfItem.value -= amount;
            return hasEnoughBlocksOfThisType;
          }
        );

      /// <summary>
      /// Entries are never removed from blocksOwned, so this stays true after the count drops to 0.
      /// </summary>
      public bool hasBlock(BlockType type) => blocksOwned.ContainsKey(type);


      public bool hasAmountOfBlocks(BlockType type, uint amount) =>
        getSlotData(type).fold(
          false,
          (a) => a.amountOfItem.value >= amount
         );

      public void Dispose() => dt.Dispose();
    }
  }
}
