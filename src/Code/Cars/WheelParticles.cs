/*
 * Hands the base class a wheel particle pair built from two references set in the Inspector, so
 * the pair is always present and never looked up at runtime.
 */
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;

namespace Assets.Code.Cars {
  internal class WheelParticles : WheelParticlesBase {
    /// <summary>
    /// Data saved under the old serialized name "mudParticles" loads into this field.
    /// </summary>
    [SerializeField, NotNull, FormerlySerializedAs("mudParticles")]
    ParticleSystem wheelParticles;
    [SerializeField, NotNull]
    Transform particlesInner;

    protected override Option<WheelParticlesBase.WheelParticles> getWheelParticlesOpt() =>
      new WheelParticlesBase.WheelParticles(wheelParticles, particlesInner).some();
  }
}
