/*
 * Registers a block in the singleton grid manager at the cell under its world position. OnEnable
 * does this one frame later; OnDisable removes whatever entry sits at the current position. Each
 * step logs an error if the manager is missing, the cell is taken, the cell is empty, or a
 * different block was removed. Both steps use the position at call time, so moving a block while
 * enabled makes removal target a different cell. Mining data consists of a flag and an optional
 * block to spawn next.
 */
using System;
using AdvancedInspector;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.unity_serialization;
using JetBrains.Annotations;
using UnityEngine;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Logger;

namespace Assets.Code.Blocks {
  public class Block : MonoBehaviour, IMB_OnEnable, IMB_OnDisable {
    private static readonly string noGridManager = $"Can't find instance of {nameof(BlockGridManager)}";

    #region Unity parameters
    [SerializeField] bool _canBeMined = true;
    public bool canBeMined { get { return _canBeMined; } }

    [SerializeField, Inspect("canBeMined")] UnityOptionBlock spawnAfterBlockIsMined;
    /// <summary>
    /// None when no follow-up block is set.
    /// </summary>
    public Option<Block> nextBlockState { get { return spawnAfterBlockIsMined.value; } }
    #endregion

    [SerializeField, NotNull] BlockType _blockType;
    public BlockType blockType {
      get { return _blockType; }
    }

    int enableVersion;

    public void OnEnable() {
      // Registration waits one frame and then reads the position at that time, not at enable time.
      var version = ++enableVersion;
      ASync.NextFrame(() => {
        if (!this || !isActiveAndEnabled || version != enableVersion) return;
        BlockGridManager.instance.voidFold(
          () => Log.d.error(noGridManager, this),
          gridManager => {
            var point = gridManager.worldToGridPos(transform.position);
            var success = gridManager.addBlockToGrid(point, this);
            if (!success) Log.d.error(slotIsAlreadyTaken(point), this);
          }
        );
      });
    }

    public void OnDisable() {
      // With no manager this logs, and the loop below then runs zero times.
      if (BlockGridManager.instance.isNone) Log.d.error(noGridManager);
      foreach (var gridManager in BlockGridManager.instance) {
        var gridPos = gridManager.worldToGridPos(transform.position);
        // removeBlock returns what was in the cell. A different block found there is still removed
        // and only logged.
        gridManager.removeBlock(gridPos).voidFold(
          () => Log.d.error(cantFindBlockWhileRemoving(gridPos), this),
          block => {
            if (block != this)
              Log.d.error(wrongBlockRemoved(gridPos, this, block));
          }
        );
      }
    }

    static string wrongBlockRemoved(Point2D point, Block currentBlock, Block wrongBlock) =>
      $"Tried to remove block:{currentBlock} " +
      $"from grid slot:{point} " +
      $"but found and removed a different block:{wrongBlock}";

    static string slotIsAlreadyTaken(Point2D point) =>
      $"Trying to add block to grid slot:{point} but the slot is already taken";

    static string cantFindBlockWhileRemoving(Point2D point) =>
      $"Trying to remove block from grid slot:{point} but no such block can be found";
  }

  [Serializable]
  class UnityOptionBlock : UnityOption<Block> {}
}
