/*
 * Once on Start, moves the tweens of all DOTween animation components under this object to the
 * fixed update loop; components whose tween is null are skipped.
 */
using DG.Tweening;
using UnityEngine;

namespace Assets.Code.Utils {
  public class DOTweenFixedUpdate : MonoBehaviour {
    void Start() {
      var tweens = GetComponentsInChildren<DG.Tweening.Core.ABSAnimationComponent>();
      foreach (var tween in tweens) {
        tween.tween?.SetUpdate(UpdateType.Fixed);
      }
    }
  }
}
