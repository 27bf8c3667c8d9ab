/*
 * In the editor only, each Update draws the generator's curve from 0 to size as debug lines.
 */
using System.Collections.Generic;
using UnityEngine;

using static com.beltelor.LORVARELLib.Functional.F;

namespace Assets.Code.Utils {
  [ExecuteInEditMode]
  public class HillGeneratorDisplay : MonoBehaviour {
    public HillGeneratorBase generator;
    public float size = 100, spacing=10;

    private List<Vector2> list = new List<Vector2>();

    public void Update() {
      if (Application.isPlaying) return;
      if (generator == null) return;
      // The list is reused between frames, and generateSegment clears it before filling.
      generator.generateSegment(list, 0, size, spacing);

      // Each pair of neighbouring points becomes one line segment.
      for (var a = 0; a < list.Count-1; a++) {
        Debug.DrawLine(list[a], list[a+1]);
      }

    }
  }
}
