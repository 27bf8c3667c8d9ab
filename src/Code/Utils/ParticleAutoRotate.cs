/*
 * Each frame, it sets the particle system's start rotation to the object's z rotation, negated and
 * converted from degrees to radians, for newly spawned particles.
 */
using com.beltelor.LORVARELLib.Components.Interfaces;
using UnityEngine;

namespace Assets.Code.Utils {
  [RequireComponent(typeof(ParticleSystem))]
  public class ParticleAutoRotate : MonoBehaviour, IMB_Update, IMB_Awake {
    ParticleSystem.MainModule ps;
    Transform t;

    public void Awake() {
      ps = GetComponent<ParticleSystem>().main;
      t = transform;
    }

    public void Update() {
      ps.startRotation = -t.rotation.eulerAngles.z * Mathf.Deg2Rad;
    }
  }
}
