  /*
   * Serializable set of per-car tuning values and a button sprite, edited in the Unity inspector.
   */
  using System;
using UnityEngine;

namespace Assets.Code {
    [Serializable]
    public class CarAdvancedStats {
        public Sprite buttonImage;
        
        public float wheelsFriction = 4f;
        public float acceleration = 80f;
        public float maxSpeed = 80f;
        public float tilt = 250f;
    }
}
