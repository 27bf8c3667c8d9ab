/*
 * Tracks which integer grid cells hold blocks and converts between grid cells and world positions
 * using a fixed block size. One manager at a time is published through a static Option.
 * createInstance replaces any previous manager and logs an error when it does. Dispose clears the
 * published manager only if it is this one. Placing a block snaps its transform to its cell, and a
 * cell that is already occupied rejects a second block.
 */
using System;
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Blocks {
  public class BlockGridManager : IDisposable {
    public static Option<BlockGridManager> instance { get; private set; } = Option<BlockGridManager>.None;

    /// <summary>
    /// The foreach runs at most once, because an Option holds zero or one value. The old manager is
    /// disposed first, which clears instance, and the new one is published afterwards.
    /// </summary>
    public static BlockGridManager createInstance(float blockWidth, float blockHeight) {
      var created = new BlockGridManager(blockWidth, blockHeight);
      foreach (var i in instance) {
        i.Dispose();
        reportDoubleInstanceError(created, nameof(createInstance)); 
      }
      instance = created.some();
      return created;
    }

    readonly Dictionary<Point2D, Block> blocks = new Dictionary<Point2D, Block>();
    public readonly Vector2 blockDimensions;

    BlockGridManager(float blockWidth, float blockHeight) {
      blockDimensions = new Vector2(blockWidth, blockHeight);
    }

    public bool isPositionTaken(Point2D point) =>
      blocks.ContainsKey(point);
    
    public bool isPositionTaken(Vector2 point) => 
      isPositionTaken(worldToGridPos(point));

    /// <summary>
    /// Returns false and leaves both blocks untouched if the cell is occupied. Otherwise it stores
    /// the block and moves it to the cell's world position.
    /// </summary>
    public bool addBlockToGrid(Point2D point, Block block) {
      if (isPositionTaken(point) == false) {
        blocks[point] = block;
        block.transform.position = gridToWorldPos(point);
        return true;
      }
      return false;
    }

    public Option<Block> getBlock(Point2D point) =>
      blocks.get(point);

    /// <summary>
    /// Returns the removed block, or None when the cell was empty.
    /// </summary>
    public Option<Block> removeBlock(Point2D point) =>
      getBlock(point).tap(t => blocks.Remove(point));
    
    public Vector2 gridToWorldPos(Point2D gridPoint) => 
      gridToWorldPos(gridPoint, blockDimensions.x, blockDimensions.y);

    /// <summary>
    /// Rounds to the nearest cell. With a block size of (2, 1), the point (3.2, 4.6) gives 1.6 and
    /// 4.6, which round to (2, 5). Mathf.RoundToInt rounds halves to even, so 2.5 becomes 2.
    /// </summary>
    public Point2D worldToGridPos(Vector2 vector) =>
      new Point2D(
        Mathf.RoundToInt(vector.x / blockDimensions.x),
        Mathf.RoundToInt(vector.y / blockDimensions.y)
      );

    /// <summary>
    /// The inverse of worldToGridPos for cell centres: (2, 5) with a block size of (2, 1) gives (4,
    /// 5).
    /// </summary>
    public static Vector2 gridToWorldPos(Point2D point, float blockWidth, float blockHeight) => 
      new Vector2(point.x * blockWidth, point.y * blockHeight);

    /// <summary>
    /// If another manager is the current one, this call only logs an error and leaves that manager
    /// published.
    /// </summary>
    public void Dispose() {
      if (instance == this.some())
        instance = Option<BlockGridManager>.None;
      else reportDoubleInstanceError(this, nameof(Dispose));
    }

    static void reportDoubleInstanceError(
      BlockGridManager manager, string action
    ) {
      Log.d.error(
        $"Two instances of {nameof(BlockGridManager)} exist " +
        $"[ current instance: {instance}, while {action} was called with: {manager} ]"
      );
    }
  }
}
