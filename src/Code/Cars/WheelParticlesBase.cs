/*
 * Emits wheel particles while a wheel touches matching colliders, with subclasses supplying the
 * particle system. Start subscribes to collision enter and stay on the wheel's object, or logs and
 * disables the component if no particles exist. Matching collisions set a flag and store a
 * contact; FixedUpdate turns on emission, scales rate and start speed by absolute joint speed,
 * places the emitter at the contact facing the normal, then clears the flag so emission stops once
 * contact ends.
 */
using Assets.Code.Utils;
using AdvancedInspector;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Cars {
  abstract class WheelParticlesBase : MonoBehaviour, IMB_Start, IMB_FixedUpdate {
    [NotNull] [SerializeField] private HingeJoint2D wheelJoint;

    public LayerMask layerMask;
    public bool _withTag;
    [Inspect(nameof(withTag))]
    [TextField(AdvancedInspector.TextFieldType.Tag)]
    [SerializeField] private string tagMask;
    private bool withTag => _withTag;

    public float emmisionRate = 1, speedRate = 1;
    public Vector3 rotationForward, rotationBack;
    public Vector3 posForward, posBack;
    [NotNull] [SerializeField] private Transform particlesParent;

    private WheelParticles particles;
    private ParticleSystem.EmissionModule emission;

    private bool emitParticles;
    private ContactPoint2D contact;
    protected abstract Option<WheelParticles> getWheelParticlesOpt();

    public void Start() {
      var wheelParticlesOpt = getWheelParticlesOpt();

      if (wheelParticlesOpt.isSome) {
        particles = wheelParticlesOpt.get;

        wheelJoint.gameObject.EnsureComponent<Collision2DObs>()
          .collisionEnterStay.subscribe(gameObject, onCollision);
        emission = particles.system.emission;
      }
      else {
        Log.d.error($"{nameof(wheelParticlesOpt)} is None on {name}!", this);
        // Disabling the component also stops FixedUpdate, which would otherwise use unset
        // particles.
        enabled = false;
      }
    }

    private void onCollision(Collision2D col) {
      // The layer bit must be set in the mask: layer 8 needs bit 1<<8. The tag is checked only
      // when withTag is on.
      if (((1 << col.gameObject.layer) & layerMask) == 0 || withTag && !col.gameObject.CompareTag(tagMask))
      return;
      // Only the first contact point is kept, and the last matching collision in a step wins.
      contact = col.contacts[0];
      emitParticles = true;
    }

    public void FixedUpdate() {
      emission.enabled = emitParticles;
      if (!emitParticles) return;

      var speed = wheelJoint.jointSpeed;
      emission.rateOverTime = new ParticleSystem.MinMaxCurve(Mathf.Abs(speed) * emmisionRate);
      var main = particles.system.main;

      main.startSpeed = Mathf.Abs(speed) * speedRate;

      particlesParent.position = new Vector3(contact.point.x, contact.point.y, transform.position.z);
      particlesParent.rotation = Quaternion.Euler(
        0, 0, Mathf.Atan2(contact.normal.y, contact.normal.x) * Mathf.Rad2Deg - 90
      );
      // Forward and backward wheel spin use separate offsets and angles for the inner transform.
      particles.inner.localEulerAngles = speed > 0 ? rotationForward : rotationBack;
      particles.inner.localPosition = speed > 0 ? posForward : posBack;
      
      emitParticles = false;
    }

    protected struct WheelParticles {
      public readonly ParticleSystem system;
      public readonly Transform inner;

      public WheelParticles(ParticleSystem system, Transform inner) {
        this.system = system;
        this.inner = inner;
      }
    }
  }
}
