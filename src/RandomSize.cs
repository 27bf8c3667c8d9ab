/*
 * On Awake, picks one scale between StartSize and EndSize and applies it equally to all three
 * axes.
 */
using UnityEngine;

public class RandomSize : MonoBehaviour {
  public float StartSize = 1;
  public float EndSize = 3;

  private void Awake() {
    var scale = Random.Range(StartSize, EndSize);
    transform.localScale = new Vector3(scale, scale, scale);
  }
}
