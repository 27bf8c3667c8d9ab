/*
 * Turns a projectile's image every frame to face along its rigidbody's velocity.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code {
  public class ProjectileMovement: MonoBehaviour, com.beltelor.LORVARELLib.Components.Interfaces.IMB_Update {
    [SerializeField] private Transform projectileImage;
    public Rigidbody2D body;
    
    public void Update() {
      // LookRotation aims the forward axis along the velocity, and the extra -90° yaw lines the
      // image up; this also overwrites any rotation set by changeImageRotation.
      projectileImage.rotation = Quaternion.LookRotation(body.velocity) * Quaternion.Euler(0f, -90f, 0f);
    }

    public void changeImageRotation(Quaternion rotation) {
      projectileImage.rotation = rotation;
    }
  }
}
