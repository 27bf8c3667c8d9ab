using com.tinylabproductions.TLPLib.Extensions;
using com.tinylabproductions.TLPLib.Functional;
using com.tinylabproductions.TLPLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Cars {
  internal class WheelParticlesFromComponent : WheelParticlesBase {
    [SerializeField, NotNull]
    Transform searchIn;

    protected override Option<WheelParticles> getWheelParticlesOpt() =>
      searchIn.GetComponentInChildren<ParticleSystem>().opt()
      .map(ps => new WheelParticles(ps, ps.transform));
  }
}
