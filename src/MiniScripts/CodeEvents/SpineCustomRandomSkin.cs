  /*
   * On each event, replaces a Spine skeleton with one freshly built from the same data, then
   * applies a skin picked at random from an inspector list.
   */
  using Assets.modules.code_events.Events;
using Spine.Unity;
using UnityEngine;
using Vector2 = UnityEngine.Vector2;

namespace Assets.MiniScripts.CodeEvents {
    class SpineCustomRandomSkin : CodeEvent {
        [SerializeField] private SkeletonAnimation skeletonAnimation;
        [SerializeField] private SkinName[] skinNames;
        
        public override void onEvent() {
            var data = skeletonAnimation.skeleton.data;
            skeletonAnimation.skeleton = new Spine.Skeleton(data);
            // Random.Range with ints excludes its upper bound, so the index runs from 0 to
            // Length-1 and every listed skin can be chosen.
            skeletonAnimation.skeleton.SetSkin(skinNames[Random.Range(0, skinNames.Length)].name);
        }
        
        [System.Serializable]
        public struct SkinName {
            [SerializeField, SpineSkin(dataField: "skeletonAnimation")]
            public string name;
        }
    }
}
