// Stand-in for the maker's library (com.beltelor.LORVARELLib.Data): Rng, a seeded random number generator that hands back its next state.
using System;

namespace com.beltelor.LORVARELLib.Data {
  public readonly struct Rng {
    public readonly struct Seed {
      public readonly ulong seed;
      public Seed(ulong seed) { this.seed = seed; }
    }

    readonly ulong state;
    public Rng(Seed seed) { state = seed.seed == 0 ? 0x9E3779B97F4A7C15UL : seed.seed; }

    // A fresh seed, drawn from the engine's random state (seeded when the player starts), so that a run
    // of the engine stand-in is the same every time.
    public static Seed nowSeed =>
      new Seed(((ulong) (uint) UnityEngine.Random.Range(int.MinValue, int.MaxValue) << 32) | (uint) UnityEngine.Random.Range(int.MinValue, int.MaxValue));
    public static Rng now => new Rng(nowSeed);

    // xorshift64*: returns 64 random bits and the generator that follows this one.
    ulong nextULong(out Rng next) {
      var x = state;
      x ^= x >> 12; x ^= x << 25; x ^= x >> 27;
      next = new Rng(new Seed(x));
      return x * 0x2545F4914F6CDD1DUL;
    }

    public int nextInt(ref Rng rng) => (int) (nextULong(out rng) >> 32);
    public bool nextBool(ref Rng rng) => (nextULong(out rng) >> 63) == 1;
    // In [0, 1).
    public float nextFloat(ref Rng rng) => (nextULong(out rng) >> 40) / (float) (1 << 24);
    public float nextFloatInRange(FRange range, ref Rng rng) => range.from + (range.to - range.from) * nextFloat(ref rng);
    // Both ends included.
    public int nextIntInRange(Range range, ref Rng rng) =>
      range.from + (int) ((nextULong(out rng) >> 1) % (ulong) ((long) range.to - range.from + 1));
  }
}
