/*
 * Sets sprite sorting order from the block's grid cell, so blocks always draw in a fixed row and
 * column order.
 */
using UnityEngine;
using JetBrains.Annotations;
using AdvancedInspector;

namespace Code.Blocks {
  public class BlockOrderInLayer : MonoBehaviour {
    [SerializeField, NotNull] private SpriteRenderer[] sprites;
    [SerializeField] bool placement;
    [SerializeField] int width;
    [SerializeField] int height;

    public void setOrderInLayer() {
      foreach (var spriteRenderer in sprites) {
        // With width and height 1, a placement block at (3, 2) gets 2*1000 + 3*2 + 1 = 2007. The
        // +1 puts placement sprites just above a plain block in the same cell.
        spriteRenderer.sortingOrder = getRow() * 1000 + getCollumn() * 2 + (placement ? 1 : 0);
      }
    }

    private int getCollumn() {
      return (int) Mathf.Round(transform.position.x / width);
    }

    private int getRow() {
      return    (int)Mathf.Round(transform.position.y / height);
    }
  }
}
