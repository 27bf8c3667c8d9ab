/*
 * In Awake, it spawns a copy of the prefab as a sibling of this object.
 */
using UnityEngine;

namespace Assets.Code.Utils {
  public class InstantiateOnAwake : MonoBehaviour {
    public GameObject toInstantiate;

    internal void Awake() {
      var instance = Object.Instantiate(toInstantiate);
      // The parent is set first, so the copied local position, rotation and scale apply in the
      // same parent space.
      instance.transform.parent = transform.parent;
      instance.transform.localPosition = transform.localPosition;
      instance.transform.localRotation = transform.localRotation;
      instance.transform.localScale = transform.localScale;
    }
  }
}
