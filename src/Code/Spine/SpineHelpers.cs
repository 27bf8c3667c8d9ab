/*
 * Packs two colors into every vertex of a mesh: the first as the vertex color and the second's RGB
 * as the normal, with its alpha dropped.
 */
using Spine;
using Spine.Unity;
using UnityEngine;

namespace Assets.Code.Spine {
  class SpineHelpers {
    public static void setMesh2Colors(Mesh mesh, Color color1, Color color2) {
      var count = mesh.vertexCount;
      var colors = new Color[count];
      var normals = new Vector3[count];

      for (var i = 0; i < count; i++) {
        colors[i] = color1;
        normals[i] = new Vector3(color2.r, color2.g, color2.b);
      }

      mesh.colors = colors;
      mesh.normals = normals;
    }
  }
}
