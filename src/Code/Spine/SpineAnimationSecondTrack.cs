/*
 * Plays one looping animation on a separate AnimationState built from the same skeleton data. On
 * every UpdateLocal callback it advances that state by a timeScale-scaled delta and applies it to
 * the shared skeleton.
 */
using Spine;
using Spine.Unity;
using UnityEngine;

namespace Assets.Code.Spine {
  public class SpineAnimationSecondTrack : MonoBehaviour {
    public SkeletonAnimation animation;
    [SpineAnimation] public string animationName;
    public float timeScale = 1;
    global::Spine.AnimationState state;

    void Start() {
      state = new global::Spine.AnimationState(animation.skeletonDataAsset.GetAnimationStateData());
      state.SetAnimation(0, animationName, true);
      animation.UpdateLocal += update;
    }

    void update(ISkeletonAnimation renderer) {
      // For example, timeScale 0.5 in a 0.02 s frame advances this state by 0.01 s.
      var dt = timeScale * Time.deltaTime;
      state.Update(dt, Time.deltaTime);
      state.Apply(animation.Skeleton);
    }
  }
}
