/*
 * Finds the wheel particle system at runtime, as a component on or under a configured transform,
 * instead of taking a direct reference.
 */
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Cars {
  internal class WheelParticlesFromComponent : WheelParticlesBase {
    [SerializeField, NotNull]
    Transform searchIn;

    /// <summary>
    /// Yields none when no ParticleSystem is found; otherwise the system's own transform serves as
    /// the inner transform.
    /// </summary>
    protected override Option<WheelParticles> getWheelParticlesOpt() =>
      searchIn.GetComponentInChildren<ParticleSystem>().opt()
      .map(ps => new WheelParticles(ps, ps.transform));
  }
}
