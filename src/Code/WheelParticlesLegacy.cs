/*
 * Emits mud particles while a wheel touches a layer in the mask, at a rate that scales with the
 * wheel joint's speed. Collision callbacks set a flag, and FixedUpdate reads it and then clears
 * it, so emission stops once contact ends.
 */
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Reactive;
using Assets.Code.Utils;
using UnityEngine;

namespace Assets.Code
{
    class WheelParticlesLegacy : MonoBehaviour {
        public HingeJoint2D wheelJoint;
        public ParticleSystem mudParticles;
        public LayerMask layerMask;
        ParticleSystem.EmissionModule emission;
        bool doMud = false;
        public float emmisionRate = 1;

        public void Start() {
            wheelJoint.gameObject.EnsureComponent<Collision2DObs>().collisionEnterStay
                .subscribe(this.gameObject, onCollision);
            emission = mudParticles.emission;
        }

        void onCollision(Collision2D col) {
            // Tests the hit object's layer bit against the mask: layer 8, for example, checks bit
            // value 256.
            if ((((1 << col.gameObject.layer) & layerMask.value)) == 0) return;
            doMud = true;
        }

        public void FixedUpdate() {
            emission.enabled = doMud;
            // The rate is the absolute joint speed times emmisionRate, so a wheel spinning in
            // either direction emits.
            emission.rateOverTime = new ParticleSystem.MinMaxCurve(Mathf.Abs(wheelJoint.jointSpeed) * emmisionRate);
            doMud = false;
        }
    }
}
