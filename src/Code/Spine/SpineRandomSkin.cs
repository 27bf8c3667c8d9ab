/*
 * Gives each instance a fresh skeleton with a random skin, never the one at index 0; with four
 * skins, the index is 1, 2 or 3.
 */
using Spine;
using Spine.Unity;
using UnityEngine;

namespace Assets.Code.Spine {
  [RequireComponent(typeof(SkeletonAnimation))]
  public class SpineRandomSkin : MonoBehaviour {
    void Start() {
      var anim = GetComponent<SkeletonAnimation>();
      var skins = anim.skeleton.data.skins;
      var skinIdx = Random.Range(1, skins.Count);
      var skeletonData = anim.skeleton.data;
      anim.skeleton = new global::Spine.Skeleton(skeletonData);
      anim.skeleton.SetSkin(skins.Items[skinIdx]);
    }
  }
}
