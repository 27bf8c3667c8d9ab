/*
 * Builds a RopeMeshGenerator on Start from segments and this object's MeshFilter, then has it
 * refresh the mesh in every LateUpdate, after Update calls have moved the segments.
 */
namespace Assets.Code.Utils
{
    using com.beltelor.LORVARELLib.Components;
    using com.beltelor.LORVARELLib.Components.Interfaces;
    using UnityEngine;

    [RequireComponent(typeof (MeshFilter))]
    public class SimpleRopeGenerator : MonoBehaviour, IMB_Start, IMB_LateUpdate
    {
        [SerializeField] private Transform[] segments;
        [SerializeField] private int subSegments = 5;
        [SerializeField] private float width = 1;

        RopeMeshGenerator ropeMeshGenerator;

        public void Start() {
            var meshFilter = GetComponent<MeshFilter>();
            ropeMeshGenerator = new RopeMeshGenerator(subSegments, width, segments, meshFilter);
        }

        public void LateUpdate() {
            ropeMeshGenerator.update();
        }
    }
}
