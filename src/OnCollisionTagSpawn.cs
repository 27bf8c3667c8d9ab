/*
 * Spawns objectToSpawn at this object's position, unrotated, when a 2D collision comes from an
 * object tagged tagMask.
 */
using com.beltelor.LORVARELLib.Components.Interfaces;
using UnityEngine;
using AdvancedInspector;

[AdvancedInspector(true)]
public class OnCollisionTagSpawn : MonoBehaviour, IMB_OnCollisionEnter2D {
  public bool onlyOnce = true;

  [TextField(TextFieldType.Tag)] public string tagMask;

  public GameObject objectToSpawn;

  private bool triggered = false;

  public void OnCollisionEnter2D(Collision2D collision) {
    if (!enabled) return;

    if (objectToSpawn == null) return;
    if (onlyOnce && triggered) return;

    var onCollisionTag = collision.gameObject.tag;

    if (onCollisionTag != tagMask) return;

    // Set only after every check passes, so a missing prefab or a wrong tag leaves the one-shot
    // unspent.
    triggered = true;

    Instantiate(objectToSpawn, gameObject.transform.position, Quaternion.identity);
  }
}
