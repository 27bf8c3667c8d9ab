/*
 * Lets the player mine and place blocks on a grid by holding inside a screen zone. A press turns
 * the touched screen point into a grid cell and starts a timed interaction: mining when the cell
 * holds a block, otherwise placing the block type selected in the inventory. While the zone is
 * held, each frame re-reads the cell and keeps, stops, restarts or invalidates the running
 * interaction; releasing cancels it. Each interaction ends through a promise, and one completion
 * handler updates the indicator, applies the mine or place to grid and inventory, and disposes the
 * pending timer. Only one interaction is tracked at a time.
 */
using System;
using System.Collections.Immutable;
using Assets.Code.Blocks;
using Code.Blocks;
using com.beltelor.LORVARELGame.Components.Controller;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.dispose;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;
using static Code.Blocks.BlockActionIndicator.ActionState;
using static com.beltelor.LORVARELLib.Functional.F;
using static com.beltelor.LORVARELLib.Concurrent.ASync;
using Object = UnityEngine.Object;

// ReSharper disable CompareOfFloatsByEqualityOperator

namespace Assets.Code.Screens.PlayUI {
public sealed class MinecraftPlayUI : StandardPlayUI {
  [SerializeField, NotNull] UIHoldForwarder blockPlacementZone;
  [SerializeField, NotNull] BlockActionIndicator miningGridIndicatorPrefab;
  [SerializeField, NotNull] BlockActionIndicator placementGridIndicatorPrefab;
  [SerializeField, NotNull] BlockInventory inventory;
  [SerializeField] float blockWidth, blockHeight;
  [SerializeField] Duration placementTime;

  public sealed class Init : StandardPlayUI.Init, IDisposable {
    /// <summary>
    /// Holds the grid manager and both zone subscriptions so Dispose releases them together.
    /// </summary>
    readonly DisposableTracker tracker = new DisposableTracker();
    readonly BlockGridManager blockGridManager;
    readonly Camera camera;
    readonly BlockActionIndicator miningIndicatorInstance, placementIndicatorInstance;
    readonly System.Collections.Immutable.ImmutableList<Collider2D> allCarColliders;
    readonly BlockInventory.Init blockInventory;

    readonly MinecraftPlayUI backing;
    /// <summary>
    /// The most recent interaction, kept even after it has ended; the hold handler only acts while
    /// this is Some, so clearing it stops all per-frame updates until the next press.
    /// </summary>
    Option<BlockInteraction> lastStartedInteractionOpt = Option<BlockInteraction>.None;
    
    /// <summary>
    /// Handle to the delayed completion of the running interaction; it starts as an empty
    /// disposable so the completion handler can dispose it before any timer has been set.
    /// </summary>
    IDisposable holdCoroutine = F.emptyDisposable;

    public Init(MinecraftPlayUI backing, StandardPlayUIConstructorParams parameters, Camera camera ) : base(backing, parameters) {
      this.backing = backing;
      this.camera = camera;
      blockInventory = new BlockInventory.Init(backing.inventory);

      // Colliders on the car object plus those returned by GetComponentsInChildren; used to refuse
      // placement on a cell the car overlaps.
      allCarColliders = parameters
       .car.GetComponents<Collider2D>().ToImmutableList()
       .AddRange(parameters.car.GetComponentsInChildren<Collider2D>());

      miningIndicatorInstance = backing.miningGridIndicatorPrefab.clone();
      placementIndicatorInstance = backing.placementGridIndicatorPrefab.clone();

      blockGridManager = BlockGridManager.createInstance(backing.blockWidth, backing.blockHeight);
      tracker.track(blockGridManager);

      tracker.track(
        backing.blockPlacementZone
         .onHoldEveryFrame
         .subscribe(backing.gameObject, onPlacementZoneHeld)
      );
      
      tracker.track(backing.blockPlacementZone
        .isHeldDown
        .subscribe(backing.gameObject, onPlacementZoneHeldChanged));
    }

    /// <summary>
    /// Compares the action suggested by the current hold cell with the last started one. Example:
    /// mining cell (2,3) and dragging to (3,3), which also holds a block, stops the first
    /// interaction and starts mining the second. Dragging onto an empty cell turns the suggestion
    /// into placing, which invalidates the interaction and clears it, so nothing more happens until
    /// the zone is released and pressed again.
    /// </summary>
    void handleValidActions(BlockInteractionData suggestedAction,
      BlockInteraction lastStartedAction) {
      // If the interaction type changes from mining to placing or vice versa, cancel
      // the interaction
      var lastActionCompleted = lastStartedAction.completion.value.fold(false, c => c == BlockInteractionState.Completed);
      if (suggestedAction.actionType != lastStartedAction.data.actionType) {
        lastStartedAction.tryComplete(BlockInteractionState.Invalid);
        lastStartedInteractionOpt = Option<BlockInteraction>.None;
      }
      else if (suggestedAction.target != lastStartedAction.data.target) {
        lastStartedAction.tryComplete(BlockInteractionState.Stopped);
        startBlockInteraction(new BlockInteraction(suggestedAction));
      }
      else {
        var actionType = lastStartedAction.data.actionType;
        // After a completed mine on the same cell, the cell holds the next block state or nothing;
        // only while mining is still suggested does a new interaction start, so holding keeps
        // digging through successive states.
        if (lastActionCompleted) {
          var mining = actionType == BlockInteractionType.Mining;
          var suggestedIsMining = suggestedAction.actionType == BlockInteractionType.Mining;
          // if the suggested action is mining, then it means the block has been broken and should be set instantly
          if (mining && suggestedIsMining) {
            startBlockInteraction(new BlockInteraction(suggestedAction));
          }
        }
        else {
          if (actionType != suggestedAction.actionType) {
            lastStartedAction.tryComplete(BlockInteractionState.Completed);
          }

          // Cancel placing if the car occupies the target square
          if (actionType == BlockInteractionType.Placing) {
            // This runs every frame, so a car that drives onto the cell mid-placement invalidates
            // the interaction before its timer fires.
            if (carIntersectsWithSquare(lastStartedAction.data)
            ) {
              lastStartedAction.tryComplete(BlockInteractionState.Invalid);
            }
          }  
        }
      }
    }

    /// <summary>
    /// Placing requires at least costToPlace blocks of that type; the same amount is consumed when
    /// the placement completes.
    /// </summary>
    bool canPlaceBlock(BlockType type) => blockInventory.hasAmountOfBlocks(type, type.costToPlace);

    bool isSlotMineable(Point2D slot) =>
      blockGridManager.getBlock(slot).fold(false, a => a.canBeMined);

    /// <summary>
    /// Builds an axis-aligned box one block wide and high, centred on the target cell, and tests it
    /// against each car collider's bounding box rather than the collider's exact shape.
    /// </summary>
    bool carIntersectsWithSquare(BlockInteractionData data) {
      var squareCenter = blockGridManager.gridToWorldPos(data.target);
      var boundingBox = new Bounds((Vector3) squareCenter, new Vector2(backing.blockWidth, backing.blockHeight));

      foreach (var collider in allCarColliders)
        if (collider.bounds.Intersects(boundingBox)) return true;

      return false;
    }

    /// <summary>
    /// Passing minus the camera's z as the depth projects onto the z = 0 plane; with the camera at
    /// z -10, the point is taken 10 units in front of it.
    /// </summary>
    Point2D screenPositionToGridPoint(Vector2 screenPosition) {
      var worldPosition = (Vector2)camera.ScreenToWorldPoint(
        screenPosition.withZ(-camera.transform.position.z)
      );

      return blockGridManager.worldToGridPos(worldPosition);
    }

    BlockActionIndicator getIndicatorGroup(BlockInteractionType type) {
      switch (type) {
        case BlockInteractionType.Placing:
          return placementIndicatorInstance;
        case BlockInteractionType.Mining:
          return miningIndicatorInstance;
        default:
          throw new ArgumentOutOfRangeException(nameof(type), type, null);
      }
    }

    /// <summary>
    /// Placing always uses the serialized placementTime; mining uses the mine time of the block
    /// being mined.
    /// </summary>
    Duration getDuration(BlockInteractionType type, BlockType blockType) {
      switch (type) {
        case BlockInteractionType.Placing:
          return backing.placementTime;
        case BlockInteractionType.Mining:
          return blockType.blockMineTime;
        default:
          throw new ArgumentOutOfRangeException(nameof(blockType), blockType, null);
      }
    }

    /// <summary>
    /// An occupied cell always yields mining, even when its block cannot be mined; validation in
    /// startBlockInteraction rejects that case. An empty cell yields placing only when an inventory
    /// type is selected, otherwise None.
    /// </summary>
    Option<BlockInteractionData> tryConstructInteractionData(Point2D point) {
      foreach (var block in blockGridManager.getBlock(point)) {
        return constructActionData(point, block.blockType, BlockInteractionType.Mining).some();
      }

      foreach (var blockType in blockInventory.currentlySelectedBlockType.value) {
        return constructActionData(point, blockType, BlockInteractionType.Placing).some();
      }

      return Option<BlockInteractionData>.None;
    }

    BlockInteractionData constructActionData(
      Point2D point,
      BlockType blockType,
      BlockInteractionType interactionType
    ) => new BlockInteractionData(
        interactionType,
        point,
        getIndicatorGroup(interactionType),
        getDuration(interactionType, blockType),
        blockType
      );

    /// <summary>
    /// Replaces the mined block with its next state, if there is one, at the same position, and
    /// credits singleMineValue of the mined type to the inventory; nothing happens if the cell has
    /// already become empty.
    /// </summary>
    void tryCompleteMining(Point2D target, BlockType type) {
      foreach (var minedBlock in blockGridManager.getBlock(target)) {
        var nextBlockState = minedBlock.nextBlockState;
        var position = minedBlock.transform.position;
        Object.Destroy(minedBlock.gameObject);

        foreach (var next in nextBlockState) {
          var cloned = Object.Instantiate(next, position, Quaternion.identity);
          cloned.gameObject.SetActive(true);
        }

        blockInventory.addBlocks(type, type.singleMineValue);
      }
    }

    /// <summary>
    /// Skips both the spawn and the inventory charge when the cell is occupied by the time the
    /// timer completes.
    /// </summary>
    void tryCompletePlacing(Point2D target, BlockType type) {
      if (!blockGridManager.isPositionTaken(target)) {
        var worldPos = blockGridManager.gridToWorldPos(target);
        type.baseBlock.clone((Vector3) worldPos, null, null, null, true);
        blockInventory.consumeBlocks(type, type.costToPlace);
      }
    }
    
    /// <summary>
    /// The completion handler is registered before validation, so an immediate Invalid completion
    /// still reaches handleBlockInteractionResult. A valid interaction shows Started and schedules
    /// Completed after its duration; the hold handler may end it earlier with another state.
    /// </summary>
    void startBlockInteraction(BlockInteraction blockInteraction) {
      foreach (var interaction in lastStartedInteractionOpt) {
        if (!interaction.completion.isCompleted) {
          interaction.tryComplete(BlockInteractionState.Cancelled);
          Log.d.error("Tried to start a new block interaction while the previous one was still running");
        }
      }
      
      Fn<BlockInteractionData, bool> validation = data => {
        switch (data.actionType) {
          case BlockInteractionType.Placing:
            return canPlaceBlock(data.blockType) && !carIntersectsWithSquare(blockInteraction.data);
          case BlockInteractionType.Mining:
            return isSlotMineable(data.target);
          default:
            throw new ArgumentOutOfRangeException();
        }
      };
      
      blockInteraction.completion.onComplete(endState => handleBlockInteractionResult(blockInteraction.data, endState));

      if (validation(blockInteraction.data)) {
        blockInteraction.data.indicatorInstance.invokeEvents(BlockActionIndicator.ActionState.Started);
        holdCoroutine = WithDelay(
          blockInteraction.data.durationUntilComplete.seconds,
          () => blockInteraction.tryComplete(BlockInteractionState.Completed),
          backing);
      }
      else blockInteraction.tryComplete(BlockInteractionState.Invalid);

      lastStartedInteractionOpt = blockInteraction.some();
    }

    /// <summary>
    /// Runs once per interaction, for whichever state ended it. Only Completed changes the world,
    /// but every end state disposes holdCoroutine, stopping the pending timer of an interaction
    /// that ended another way.
    /// </summary>
    void handleBlockInteractionResult(BlockInteractionData data, BlockInteractionState endState) {
      data.indicatorInstance.invokeEvents(interactionStateToAction(endState));

      if (endState == BlockInteractionState.Completed) {
        switch (data.actionType) {
          case BlockInteractionType.Placing:
            tryCompletePlacing(data.target, data.blockType);
            break;
          case BlockInteractionType.Mining:
            tryCompleteMining(data.target, data.blockType);
            break;
          default:
            throw new ArgumentOutOfRangeException();
        }
      }

      holdCoroutine.Dispose();
    }

    static BlockActionIndicator.ActionState interactionStateToAction(BlockInteractionState state) {
      switch (state) {
        case BlockInteractionState.Completed:
          return Completed;
        case BlockInteractionState.Invalid:
          return Invalid;
        case BlockInteractionState.Cancelled:
          return BlockActionIndicator.ActionState.Cancelled;
        case BlockInteractionState.Stopped:
          return Stopped;
        default:
          throw new ArgumentOutOfRangeException(nameof(state), state, null);
      }
    }

    public void Dispose() => tracker.Dispose();

    /// <summary>
    /// Runs every frame while the zone is held. The indicator follows the last interaction's cell
    /// even after that interaction has ended. When the held cell yields no action, the interaction
    /// is cancelled but stays recorded.
    /// </summary>
    void onPlacementZoneHeld(Vector2 holdPosition) {
      foreach (var lastStartedAction in lastStartedInteractionOpt) {
        var indicatorInstance = lastStartedAction.data.indicatorInstance;
        indicatorInstance.transform.position = blockGridManager.gridToWorldPos(lastStartedAction.data.target);

        var suggestedAction = tryConstructInteractionData(screenPositionToGridPoint(holdPosition));
        foreach (var data in suggestedAction)
          handleValidActions(data, lastStartedAction);

        // Could not construct an interaction, cancel existing one
        if (suggestedAction.isNone)
          lastStartedAction.tryComplete(BlockInteractionState.Cancelled);
      }
    }

    /// <summary>
    /// Some carries the press position and starts an interaction there; None means release, which
    /// cancels and forgets the last interaction.
    /// </summary>
    void onPlacementZoneHeldChanged(Option<Vector2> isHeld) {
      var holdValueNotEmpty = isHeld.isSome;
      if (holdValueNotEmpty) {
        foreach (var heldPosition in isHeld) {
          var inter = tryConstructInteractionData(screenPositionToGridPoint(heldPosition));
          foreach (var value in inter) {
            startBlockInteraction(new BlockInteraction(value));
          }
        }
      } else {
        foreach (var last in lastStartedInteractionOpt) {
          last.tryComplete(BlockInteractionState.Cancelled);
        }

        lastStartedInteractionOpt = Option<BlockInteraction>.None;
      }
    }


    struct BlockInteractionData {
      public readonly BlockInteractionType actionType;
      public readonly Point2D target;
      public readonly BlockActionIndicator indicatorInstance;
      public readonly Duration durationUntilComplete;
      public readonly BlockType blockType;

      public BlockInteractionData(BlockInteractionType actionType, Point2D target,
        BlockActionIndicator indicatorInstance, Duration durationUntilComplete, BlockType blockType) {
        this.actionType = actionType;
        this.target = target;
        this.indicatorInstance = indicatorInstance;
        this.durationUntilComplete = durationUntilComplete;
        this.blockType = blockType;
      }
    }

    /// <summary>
    /// Pairs the interaction data with a future that completes with its end state; tryComplete goes
    /// through the private promise created together with that future.
    /// </summary>
    struct BlockInteraction {
      public readonly BlockInteractionData data;
      public readonly Future<BlockInteractionState> completion;
      readonly Promise<BlockInteractionState> completionStatePromise;

      public BlockInteraction(BlockInteractionData data) {
        this.data = data;
        completion = Future<BlockInteractionState>.async(out completionStatePromise);
      }

      public bool tryComplete(BlockInteractionState blockInteractionState) =>
        completionStatePromise.tryComplete(blockInteractionState);
    }

    enum BlockInteractionState {
      Completed,
      Invalid,
      Cancelled,
      Stopped
    }

    enum BlockInteractionType {
      Placing,
      Mining
    }
  }
}
}
