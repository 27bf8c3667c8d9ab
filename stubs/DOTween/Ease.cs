// Stand-in for DOTween (DG.Tweening): ease types, loop and update kinds, and the ease equations.
using System;

namespace DG.Tweening {
  public enum Ease {
    Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
    InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo,
    InCirc, OutCirc, InOutCirc, InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack,
    InBounce, OutBounce, InOutBounce
  }
  public enum LoopType { Restart, Yoyo, Incremental }
  public enum UpdateType { Normal, Late, Fixed, Manual }
  public enum PathType { Linear, CatmullRom }
  public enum PathMode { Ignore, Full3D, TopDown2D, Sidescroller2D }
  public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

  static class EaseManager {
    /// <summary>
    /// The back overshoot is a fixed constant here; DOTween takes it from SetEase, along with an
    /// amplitude and a period for elastic eases.
    /// </summary>
    const double PI = Math.PI, C1 = 1.70158, C2 = C1 * 1.525, C3 = C1 + 1;

    public static float evaluate(Ease e, float time) {
      double t = time;
      // Unset always becomes OutQuad here, while DOTween uses its configurable default ease, which
      // is OutQuad only until it is changed.
      if (e == Ease.Unset) e = Ease.OutQuad;
      if (e >= Ease.InQuad && e <= Ease.InOutQuint) {
        var n = 2 + ((int) e - (int) Ease.InQuad) / 3;
        return (float) inOut(((int) e - (int) Ease.InQuad) % 3, t, x => Math.Pow(x, n));
      }
      switch (e) {
        case Ease.Linear: return time;
        case Ease.InSine: case Ease.OutSine: case Ease.InOutSine:
          return (float) inOut(e - Ease.InSine, t, x => 1 - Math.Cos(x * PI / 2));
        case Ease.InExpo: case Ease.OutExpo: case Ease.InOutExpo:
          return (float) inOut(e - Ease.InExpo, t, x => x <= 0 ? 0 : Math.Pow(2, 10 * x - 10));
        case Ease.InCirc: case Ease.OutCirc: case Ease.InOutCirc:
          return (float) inOut(e - Ease.InCirc, t, x => 1 - Math.Sqrt(1 - x * x));
        case Ease.InBack: case Ease.OutBack:
          return (float) inOut(e - Ease.InBack, t, x => C3 * x * x * x - C1 * x * x);
        case Ease.InOutBack:
          return (float) inOut(2, t, x => (C2 + 1) * x * x * x - C2 * x * x);
        case Ease.InElastic: case Ease.OutElastic: case Ease.InOutElastic:
          return (float) inOut(e - Ease.InElastic, t,
            x => x <= 0 ? 0 : x >= 1 ? 1 : -Math.Pow(2, 10 * x - 10) * Math.Sin((x * 10 - 10.75) * 2 * PI / 3));
        case Ease.InBounce: case Ease.OutBounce: case Ease.InOutBounce:
          return (float) inOut(e - Ease.InBounce, t, x => 1 - bounce(1 - x));
        default: return time;
      }
    }

    // kind 0: in, 1: out (mirrored), 2: in-out (both halves) of an "in" curve.
    static double inOut(int kind, double t, Func<double, double> f) {
      if (kind == 0) return f(t);
      if (kind == 1) return 1 - f(1 - t);
      return t < 0.5 ? f(2 * t) / 2 : 1 - f(2 - 2 * t) / 2;
    }

    static double bounce(double x) {
      const double n = 7.5625, d = 2.75;
      if (x < 1 / d) return n * x * x;
      if (x < 2 / d) return n * (x -= 1.5 / d) * x + 0.75;
      if (x < 2.5 / d) return n * (x -= 2.25 / d) * x + 0.9375;
      return n * (x -= 2.625 / d) * x + 0.984375;
    }
  }
}
