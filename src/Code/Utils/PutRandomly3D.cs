namespace Assets.Code.Utils
{
    using UnityEngine;

    /// <summary>
    /// Puts game objects randomly into a prism defined by three points.
    /// </summary>
    public class PutRandomly3D : PutRandomlyBase
    {
        public Transform corner;
        public Transform forward;
        public Transform side;
        public Transform up;

        public Vector3 scaleFrom = Vector3.one;
        public Vector3 scaleTo = Vector3.one;
        /// <summary>
        /// How much to increase objects scale by as they move forward?
        /// </summary>
        public float forwardScaleFactor  = 0;
        public float flipXProbability = .5f;

        protected override bool isValid()
        {
            if (corner == null || forward == null || side == null ||
                up == null)
            {
                return false;
            }

            return base.isValid();
        }

        protected override void run()
        {
            for (var i = 0; i < count; i++)
            {
                var go = instantiate();
                go.transform.parent = transform;
                var forwardValue = Random.value;
                go.transform.position = (forward.position - corner.position) * forwardValue +
                                        (side.position - corner.position) * Random.value +
                                        (up.position - corner.position) * Random.value +
                                        corner.position;
                // main go's scale will be set to local one so children scaling is relative too
                var scale = Vector3.Lerp(scaleFrom, scaleTo, Random.value) *
                            (1 + forwardScaleFactor * forwardValue);
                if (Random.value < flipXProbability) scale.x = -scale.x;
                go.transform.localScale = scale;
            }
        }
    }
}
