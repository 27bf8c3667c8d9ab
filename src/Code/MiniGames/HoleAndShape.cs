/*
 * Pairs a draggable shape with its target hole and tests whether a position lies within a given
 * distance of the hole's world position.
 */
using System;
using UnityEngine;

namespace Assets.Code.MiniGames {
  [Serializable]
  public sealed class HoleAndShape {
    [SerializeField] private Shape _shape;
    [SerializeField] private Hole _hole;

    public HoleAndShape() {}
    public HoleAndShape(Shape shape, Hole hole) {
      _shape = shape;
      _hole = hole;
    }

    public Shape shape => _shape;
    public Hole hole => _hole;

    /// <summary>
    /// The comparison is strict, so a distance exactly equal to the tolerance counts as not near.
    /// </summary>
    public Boolean isNear(Vector3 currentPosition, float tolerance) {
      var difference = currentPosition - hole.transform.position;
      var magnitude = Math.Abs(difference.magnitude);
      return magnitude < tolerance;
    }
  }
}
