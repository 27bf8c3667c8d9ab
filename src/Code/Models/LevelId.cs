// The game's level handles: LevelId counts from 0 (with a marker for a world's end), LevelNumber from 1.
using System;

namespace Assets.Code.Models {
  public readonly struct LevelId : IEquatable<LevelId> {
    public static readonly LevelId worldEnd = new LevelId(-1);
    public readonly int value;
    public LevelId(int value) { this.value = value; }

    public static explicit operator LevelNumber(LevelId id) => new LevelNumber(id.value + 1);
    public bool Equals(LevelId o) => value == o.value;
    public override bool Equals(object o) => o is LevelId l && Equals(l);
    public override int GetHashCode() => value;
    public static bool operator ==(LevelId a, LevelId b) => a.value == b.value;
    public static bool operator !=(LevelId a, LevelId b) => a.value != b.value;
    public override string ToString() => $"LevelId({value})";
  }

  public readonly struct LevelNumber : IEquatable<LevelNumber> {
    public readonly int value;
    public LevelNumber(int value) { this.value = value; }

    public LevelNumber next => new LevelNumber(value + 1);
    public static implicit operator LevelId(LevelNumber n) => new LevelId(n.value - 1);
    public bool Equals(LevelNumber o) => value == o.value;
    public override bool Equals(object o) => o is LevelNumber l && Equals(l);
    public override int GetHashCode() => value;
    public override string ToString() => $"Level {value}";
  }

  // Where an opponents' race ended, 1 being first.
  public readonly struct FinishPlace {
    public readonly uint place;
    public FinishPlace(uint place) { this.place = place; }
    public override string ToString() => $"FinishPlace({place})";
  }

  // A world's component that runs each time one of its levels has loaded.
  public interface IOnLevelLoad { void run(); }
}
