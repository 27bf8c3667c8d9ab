/*
 * On Start, spawns one unparented copy of the policeLights prefab.
 */
using UnityEngine;

public class PoliceLights : MonoBehaviour {
  public GameObject policeLights = null;

  private void Start() {
    Instantiate(policeLights);
  }
}
