// Stand-in for spine-unity's mesh generation (Spine.Unity.MeshGeneration): meshes built from a mesh instruction.
using System.Linq;
using UnityEngine;

namespace Spine.Unity.MeshGeneration {
  public class SubmeshedMeshInstruction {
    public int vertexCount;
    public readonly ExposedList<Attachment> attachmentList = new ExposedList<Attachment>();
    public readonly ExposedList<SubmeshInstruction> submeshInstructions = new ExposedList<SubmeshInstruction>();
  }

  public struct MeshAndMaterials {
    public readonly Mesh mesh;
    public readonly Material[] materials;
    public MeshAndMaterials(Mesh mesh, Material[] materials) { this.mesh = mesh; this.materials = materials; }
  }

  // Builds a mesh with the instruction's vertices (and a second colour channel) and its submeshes' materials.
  public class ArraysSubmeshedMeshGeneratorUV2 {
    public bool PremultiplyVertexColors = true;

    public MeshAndMaterials GenerateMesh(SubmeshedMeshInstruction instruction) {
      var mesh = new Mesh { vertices = new Vector3[instruction.vertexCount]};
      return new MeshAndMaterials(mesh, instruction.submeshInstructions.Select(s => s.material).ToArray());
    }
  }
}
