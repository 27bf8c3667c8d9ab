/*
 * Takes over mesh building for a pony's Spine renderer. setAnimation registers meshGenerate as the
 * renderer's GenerateMeshOverride. Each call copies the renderer's instruction into a reused
 * submesh instruction and builds the mesh with a UV2 generator that does not premultiply vertex
 * colours. The mesh and materials then go to this object's MeshFilter and MeshRenderer. Awake must
 * run before the first meshGenerate call, since it creates the instruction and the generator.
 */
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using Spine.Unity;
using Spine.Unity.MeshGeneration;
using UnityEngine;

namespace Assets.Code.Pony {  
  public class PonySkinHelper : MonoBehaviour {
    private readonly LazyVal<MeshFilter> mf;
    private readonly LazyVal<MeshRenderer> mr;
    SkeletonRenderer previousAnim;

    SubmeshedMeshInstruction submeshInstructions;
    ArraysSubmeshedMeshGeneratorUV2 generator;

    /// <summary>
    /// The filter and renderer are looked up through GetComponent only when .strict is first used.
    /// </summary>
    private PonySkinHelper() {
      mf = F.lazy<MeshFilter>(GetComponent<MeshFilter>);
      mr = F.lazy<MeshRenderer>(GetComponent<MeshRenderer>);
    }

    public void Awake () {
      submeshInstructions = new SubmeshedMeshInstruction();

      generator = new ArraysSubmeshedMeshGeneratorUV2 {
        PremultiplyVertexColors = false,
      };
    }
    
    /// <summary>
    /// The reused lists are cleared and refilled on every call, so no attachments or submeshes are
    /// carried over from the previous call.
    /// </summary>
    public void meshGenerate(SkeletonRenderer.SmartMesh.Instruction instruction) {
      submeshInstructions.vertexCount = instruction.vertexCount;
      submeshInstructions.attachmentList.Clear(true);
      submeshInstructions.attachmentList.AddRange(instruction.attachments);
      submeshInstructions.submeshInstructions.Clear(true);
      submeshInstructions.submeshInstructions.AddRange(instruction.submeshInstructions);

      MeshAndMaterials m = generator.GenerateMesh(submeshInstructions);
      
      mf.strict.mesh = m.mesh;
      mr.strict.sharedMaterials = m.materials;
    }

    /// <summary>
    /// When the renderer changes, the subscription moves to the new one, so only the latest
    /// renderer drives this helper; passing the same renderer again adds no second subscription.
    /// </summary>
    public void setAnimation(SkeletonRenderer anim) {
      if (previousAnim != null) {
        if (previousAnim != anim) {
          previousAnim.GenerateMeshOverride -= meshGenerate;
          anim.GenerateMeshOverride += meshGenerate;
          mr.strict.enabled = true;
        }
      }
      else {
        anim.GenerateMeshOverride += meshGenerate;
        mr.strict.enabled = true;
      }

      previousAnim = anim;
    }
  }
}
