/*
 * Tracks Targets inside a trigger area, filtered by tag. Trigger enters add collider-target pairs
 * and exits remove them. closestTarget prunes destroyed or disabled colliders before picking the
 * nearest entry. Both subscriptions are tied to the given tracker.
 */
using System.Collections.Generic;
using Assets.Code.Utils;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.dispose;
using com.beltelor.LORVARELLib.Logger;
using UnityEngine;
using static com.beltelor.LORVARELLib.Reactive.ObservableOps;

namespace Assets.Code.Transformers {
  public class TargetAreaCollider {
    readonly string tag;
    readonly List<Tpl<Collider2D, Target>> targets = new List<Tpl<Collider2D, Target>>();

    public TargetAreaCollider(IDisposableTracker tracker, Rigidbody2D colliderBody, string tag) {
      this.tag = tag;
      var go = colliderBody.gameObject;
      
      go
      .EnsureComponent<TriggerEnter2D>().triggerEnter
      .filter(isRightTag)
      .subscribe(tracker, c => {
        foreach (var t in F.opt(c.GetComponent<Target>())) {
          // A collider that enters twice adds its pair twice; the exit handler removes every pair
          // for that collider.
          targets.Add(F.t(c, t));
        }
      });

      go.EnsureComponent<TriggerExit2D>().triggerExit
      .filter(isRightTag)
      .subscribe(tracker, c => targets.RemoveAll(t => t._1 == c));
    }

    bool isRightTag(Collider2D collider) => collider.CompareTag(tag);
    void removeInvalidTargets() => targets.RemoveAll(t => !t._1 || !t._1.isActiveAndEnabled);

    public Option<Target> closestTarget(Vector3 to) {
      removeInvalidTargets();

      if (targets.nonEmpty()) {
        var result = targets[0]._2;
        // Compares squared distances, which keep the same order without square roots. On a tie the
        // earlier entry wins because the test is strict.
        var closestSqrDist = float.MaxValue;

        foreach (var t in targets) {
          var sqrDist = (t._1.transform.position - to).sqrMagnitude;
          if (sqrDist < closestSqrDist) {
            result = t._2;
            closestSqrDist = sqrDist;
          }
        }

        return result.some();
      }
      return F.none<Target>();
    }
  }
}
