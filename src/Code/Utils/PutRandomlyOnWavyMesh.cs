/*
 * Scatters prefab instances over the surface of the sibling WavyMeshGenerator by picking
 * normalized coordinates inside limits and turning them into world positions through the mesh. The
 * base class calls onEnable before run, so mesh is cached by the time putElement needs it. Each
 * pass of the loop either places one element or, with useStacks, a randomly sized cluster around
 * the same point. Every element is tilted toward the local slope, given a random scale that grows
 * with its forward coordinate, and may be mirrored on X.
 */
namespace Assets.Code.Utils
{
    using System;
    using com.beltelor.LORVARELLib.Components.Interfaces;
    using com.beltelor.LORVARELLib.Data;
    using UnityEngine;
    using Range = com.beltelor.LORVARELLib.Data.Range;

    /// <summary>
    /// Generates objects given the prefabs, counts and positions.
    /// Note: objects are generated in random repeating sequence.
    /// </summary>
    [ExecuteInEditMode]
    [RequireComponent(typeof (WavyMeshGenerator))]
    public class PutRandomlyOnWavyMesh : PutRandomlyBase
    {
        public Vector3 scaleFrom = Vector3.one;
        public Vector3 scaleTo = Vector3.one;
        public float forwardScaleFactor  = 0;
        /// <summary>
        /// Used as the Slerp fraction in putElement, so 0 keeps the prefab's own rotation and 1
        /// fully aligns its right axis with the slope.
        /// </summary>
        public int rotateBySlope = 0;
        /// <summary>
        /// The x range bounds the horizontal normalized coordinate and the y range the forward one;
        /// the default spans the whole 0..1 square.
        /// </summary>
        public Rect limits = new Rect(0, 0, 1, 1);
        public bool flipXRandomly = true;

        // Groups the props into stacks. Stacks are randomly scattered using the other params.
        public bool useStacks;
        public Range stackSize;
        public float stackWidth;
        public float stackLength;

        WavyMeshGenerator mesh;

        protected override void onEnable()
        {
            mesh = GetComponent<WavyMeshGenerator>();
        }

        protected override void run()
        {
            for (var i = 0; i < count; i++)
            {
                var horizontalValue = Mathf.Lerp(limits.xMin, limits.xMax, UnityEngine.Random.value);
                var forwardValue = Mathf.Lerp(limits.yMin, limits.yMax, UnityEngine.Random.value);
                if (!useStacks)
                {
                    putElement(horizontalValue, forwardValue);
                }
                else
                {
                    // One stack size is drawn per stack, and each member is offset from the shared
                    // point by a random point in the unit circle scaled by stackWidth and
                    // stackLength, so members can fall outside limits.
                    var stackSizeRnd = stackSize.random;
                    for (var stack = 0; stack < stackSizeRnd; stack++)
                    {
                        var rndDirection = UnityEngine.Random.insideUnitCircle;
                        putElement(horizontalValue + rndDirection.x * stackWidth,
                            forwardValue + rndDirection.y * stackLength);
                    }
                }
            }
        }

        void putElement(float horizontalValue, float forwardValue)
        {
            // A point a tiny step further along the horizontal axis gives a direction that
            // approximates the surface tangent at this spot; FromToRotation then turns the right
            // axis onto it.
            var epsilon = 0.000001f;
            var position = mesh.normalizedToGlobal(horizontalValue, forwardValue);
            var positionAhead = mesh.normalizedToGlobal(horizontalValue + epsilon, forwardValue);
            var go = instantiate();
            go.transform.parent = transform;

            go.transform.position = position;
            go.transform.rotation = Quaternion.Slerp(
                go.transform.rotation,
                Quaternion.FromToRotation(Vector3.right, positionAhead - position),
                rotateBySlope
                );

            // main go's scale will be set to local one so children scaling is relative too
            var scale = Vector3.Lerp(scaleFrom, scaleTo, UnityEngine.Random.value) *
                        (1 + forwardScaleFactor * forwardValue);
            if (flipXRandomly && UnityEngine.Random.value < .5f) scale.x = -scale.x;
            // Example: with forwardScaleFactor 0.5 and forwardValue 0.8, the lerped scale is
            // multiplied by 1.4.
            go.transform.localScale = scale;
        }
    }
}
