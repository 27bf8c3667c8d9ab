/*
 * Detaches the object to the scene root, or lifts it one level up its parent chain.
 */
using UnityEngine;

// use in animation to reset item parent
public class SetTransformParent : MonoBehaviour {
  public void SetNullParent() {
    transform.parent = null;
  }

  public void MoveUpParent() {
    if (transform.parent == null) return;
    transform.parent = transform.parent.parent;
  }
}
