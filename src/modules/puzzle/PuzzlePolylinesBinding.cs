/*
 * Holds the editor-authored edge templates used for random piece edges, plus a helper that turns a
 * template's control points into a smooth sampled curve.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using AdvancedInspector;
using com.beltelor.LORVARELLib.Collection;
using com.beltelor.LORVARELLib.validations;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;
#pragma warning disable 414

namespace Assets.modules.puzzle {
  [Help(
    HelpType.Warning, HelpPosition.After,
    "Green line shows puzzle part edge.\n" +
    "Red line shows actual polyline of a puzzle part.\n" +
    "Blue lines shows bounding box of a polyline. Polyline should not go outside it, otherwise it might intersect with other puzzle parts.\n" +
    "Polyline must start at (0, 0) and end at (100, 0).\n" +
    "Once you're done with your polyline Apply prefab."
  )]
  public class PuzzlePolylinesBinding : MonoBehaviour {
    [NotNull, SerializeField, FormerlySerializedAs("polylines"), NonEmpty] Ferr2D_Path[] _polylines;

    /// <summary>
    /// Wraps the serialized paths as a non-empty array, which the generator's random pick draws
    /// from.
    /// </summary>
    public NonEmpty<ImmutableArray<Ferr2D_Path>> polylines => NonEmpty.toNonEmpty(_polylines.ToImmutableArray()).get;

    public PuzzlePolylinesBinding() { }
  }
  
  public static class PolylineExts {
    /// <summary>
    /// Samples a Hermite curve through the vertices at 20 evenly spaced parameters per segment,
    /// then appends the final vertex; for example, 3 vertices give 2 * 20 + 1 = 41 points.
    /// </summary>
    public static ImmutableList<Vector2> roundPoly(this IList<Vector2> verts) {
      var builder = ImmutableList.CreateBuilder<Vector2>();

      for (var i = 0; i < verts.Count-1; i++) {
        const int smoothness = 20;
        for (var j = 0; j < smoothness; j++) builder.Add(Ferr2D_Path.HermiteGetPt(verts, i, j / (float) smoothness, false, 0f, 0f));
      }
      builder.Add(verts.Last());

      return builder.ToImmutable();
    }
  }
}
