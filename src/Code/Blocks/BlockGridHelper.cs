using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Logger;
using JetBrains.Annotations;
using UnityEngine;
using AdvancedInspector;

namespace Assets.Code.Blocks {
  /// <summary>
  /// Editor aid for block grids. validateGrid builds a temporary manager with the configured block
  /// size and adds every Block in the scene to it, logging each cell that is already taken. It then
  /// disposes the manager. OnDrawGizmos draws the grid lines from the column and row counts,
  /// optionally centred.
  /// </summary>
  public class BlockGridHelper : MonoBehaviour, IMB_OnDrawGizmos {
    [SerializeField] float blockWidth;
    [SerializeField] float blockHeight;
    [SerializeField] int columnCount;
    [SerializeField] int rowCount;
    [SerializeField] bool centerGrid = true;

    /// <summary>
    /// Validates the grid (by creating one from the current scene), logging errors if appropriate
    /// </summary>
    [Inspect]
    public void validateGrid() {
      var manager = BlockGridManager.createInstance(blockWidth, blockHeight);
  
      var blocks = FindObjectsOfType<Block>();
      foreach (var block in blocks) {
        var pos = block.transform.position;
        var pt = manager.worldToGridPos(pos);
        if (!manager.addBlockToGrid(pt, block)) {
          Log.d.error($"A block is already slotted in [slot:{pt} position:{pos}]", block);
        }
      }

      // Disposed once validation ends, since the manager only lives for this check.
      manager.Dispose();  // release temporary grid manager
    }

    #region Editor debugging
    public void OnDrawGizmos() {
      var gridWidth = columnCount*blockWidth;
      var gridHeight = rowCount*blockHeight;
      var offset = new Vector2(blockWidth/2f, blockHeight/2f);
      // columnCount/2 is integer division, so RoundToInt has no effect; 5 columns of width 1 give
      // 2, not 2.5.
      var middleOfGrid = new Vector2(Mathf.RoundToInt(columnCount/2)*blockWidth, Mathf.RoundToInt(rowCount/2)*blockHeight);
      // Example with 4 columns, 2 rows and 1x1 blocks, centred: (2,1) plus (0.5,0.5) gives
      // (2.5,1.5), so vertical lines run from x -2.5 to 1.5.
      var gridOffset = centerGrid ? middleOfGrid + offset : offset;

      // Using <= draws one more line than there are columns, so 4 columns give 5 vertical lines.
      for (var i = 0; i <= columnCount; i++) {
        var xPos = i*blockWidth;
        Gizmos.DrawLine(new Vector2(xPos, 0) - gridOffset, new Vector2(xPos, gridHeight) - gridOffset);
      }
      for (var i = 0; i <= rowCount; i++) {
        var yPos = i*blockHeight;
        Gizmos.DrawLine(new Vector2(0, yPos) - gridOffset, new Vector2(gridWidth, yPos) - gridOffset);
      }
    }
    #endregion
  }
}
