/*
 * On Awake, gives the SkeletonAnimation on this object one of the listed skeleton data assets,
 * chosen at random.
 */
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.validations;
using Spine.Unity;
using UnityEngine;

namespace Assets.MiniScripts.Util
{
    [RequireComponent(typeof(SkeletonAnimation))]
    class RandomSkeletonData : MonoBehaviour , IMB_Awake
    {
        [SerializeField, NonEmpty]
        private SkeletonDataAsset[] dataAsset;

        public void Awake() {
            // The integer Range excludes its upper bound, so every index from 0 to Length - 1 can
            // be drawn; the list must not be empty.
            gameObject.GetComponent<SkeletonAnimation>().skeletonDataAsset = dataAsset[UnityEngine.Random.Range(0, dataAsset.Length)];
        }
    }
}
