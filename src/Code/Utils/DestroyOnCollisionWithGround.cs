/*
 * When its 2D collider hits anything on the Terrain layer, it waits delay seconds of fixed
 * updates, then spawns a splash smoke at its position and destroys its game object.
 */
using com.beltelor.LORVARELLib.Concurrent;
using UnityEngine;

namespace Assets.Code.Utils {
  class DestroyOnCollisionWithGround : MonoBehaviour {
    public float delay = 1f;

    internal void OnCollisionEnter2D(Collision2D collision) {
      if (collision.gameObject.layer != unity_setting_handles.Layers.Terrain) return;
      ASync.WithDelayFixedUpdate(
        gameObject, delay,
        () => {
          WaterSplash.smoke(transform.position);
          Object.Destroy(gameObject);
        }
      );
    }
  }
}
