/*
 * After the D2dDestructible splits, copies each resulting piece's layer onto its first child. The
 * listener is added on enable and removed on disable.
 */
using System.Collections.Generic;
using Destructible2D;
using UnityEngine;

namespace Assets.Code.Utils {
  [RequireComponent(typeof(D2dDestructible))]
  public class D2dSetLayer : MonoBehaviour {
    void OnEnable() {
      GetComponent<D2dDestructible>().OnEndSplit.AddListener(endSplit);
    }

    void OnDisable() {
      GetComponent<D2dDestructible>().OnEndSplit.RemoveListener(endSplit);
    }

    void endSplit(List<D2dDestructible> objects) {
      foreach (var obj in objects) {
        // Pieces with no children are skipped, and only child 0 is updated.
        if (obj.transform.childCount > 0) {
          obj.transform.GetChild(0).gameObject.layer = obj.gameObject.layer;
        }
      }
    }
  }
}
