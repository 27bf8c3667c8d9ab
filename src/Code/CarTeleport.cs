/*
 * When a collider on the Body layer enters this trigger, the GameObject owning its attached
 * Rigidbody2D is moved to the target's position; if a velocity is configured, it is then set on
 * every Rigidbody2D under that object.
 */
using Assets.Code.Cars;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.unity_serialization;
using UnityEngine;

namespace Assets.Code
{
  class CarTeleport : MonoBehaviour, IMB_OnTriggerEnter2D
  {
    [SerializeField] Transform target;
    [SerializeField] UnityOptionVector2 setVelocityTo;

    public void OnTriggerEnter2D(Collider2D collision)
    {
      if(collision.gameObject.layer == (int) unity_setting_handles.Layers.Body)
      {
        var rb = collision.attachedRigidbody;
        // A collider with no attached rigidbody is ignored.
        if(!rb) return;
        var go = rb.gameObject;

        go.transform.position = target.position;
        // This runs only when a velocity is set; otherwise the teleported bodies keep their
        // current velocities.
        foreach(var v in setVelocityTo.value)
        {
          var children = go.GetComponentsInChildren<Rigidbody2D>();
          foreach(var child in children) {
            child.velocity = v;
          }
        }
      }
    }
  }
}
