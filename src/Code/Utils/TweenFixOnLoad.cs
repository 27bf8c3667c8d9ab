using System.Diagnostics;
using Assets.Code.Models;
using DG.Tweening;
using DG.Tweening.Core;
using com.beltelor.LORVARELLib.Logger;
using UnityEngine;

namespace Assets.Code.Utils {
  /// <summary>
  /// Tweens on objects that have a collider/rigidbody get their update type set to fixed update.
  /// Objects with a collider but no rigidbody get a kinematic Rigidbody2D.
  /// </summary>
  public class TweenFixOnLoad : MonoBehaviour, IOnLevelLoad {
    public void run() {
      var sw = new Stopwatch();
      sw.Start();
      var tweenComponents = FindObjectsOfType<ABSAnimationComponent>();

      foreach (var tc in tweenComponents) {
        var c = tc.GetComponentInChildren<Collider2D>() != null;
        var r = tc.GetComponentInChildren<Rigidbody2D>() != null;

        // Unity won't report collisions with tweened objs if it doesn't have Rigidbody2D
        if (c && !r) {
          var r2 = tc.gameObject.AddComponent<Rigidbody2D>();
          r2.isKinematic = true;
        }

        if (c || r) {
          // run these tweens in fixed update
          tc.tween?.SetUpdate(UpdateType.Fixed);
        }
      }

      sw.Stop();
      if (Log.d.isDebug()) Log.d.debug($"[TweenFixOnLoad] run duration {sw.Elapsed}");
    }
  }
}
