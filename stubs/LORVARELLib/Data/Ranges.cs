// Stand-in for the maker's library (com.beltelor.LORVARELLib.Data): Range, URange, FRange and Percentage.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Data {
  // A fraction, 0 to 1.
  [Serializable] public struct Percentage {
    [SerializeField] float _value;
    public Percentage(float value) { _value = value; }
    public float value => _value;
    public override string ToString() => $"{_value * 100}%";
  }

  // Whole numbers from..to, both ends included.
  [Serializable] public struct Range {
    [SerializeField] int _from, _to;
    public Range(int secondsMin, int secondsMax) { _from = secondsMin; _to = secondsMax; }
    public int from => _from;
    public int to => _to;
    public int random => UnityEngine.Random.Range(_from, _to + 1);
    public int this[Percentage p] => _from + (int) Math.Round((_to - _from) * p.value);
    public override string ToString() => $"[{_from}..{_to}]";
  }

  [Serializable] public struct URange {
    [SerializeField] uint _from, _to;
    public URange(uint from, uint to) { _from = from; _to = to; }
    public uint from => _from;
    public uint to => _to;
    public uint random => (uint) UnityEngine.Random.Range((int) _from, (int) _to + 1);
    public override string ToString() => $"[{_from}..{_to}]";
  }

  [Serializable] public struct FRange {
    [SerializeField] float _from, _to;
    public FRange(float from, float to) { _from = from; _to = to; }
    public float from => _from;
    public float to => _to;
    public IEnumerable<float> by(float step) {
      for (var i = 0; _from + i * step <= _to + step / 1000; i++) yield return _from + i * step;
    }
    public override string ToString() => $"[{_from}..{_to}]";
  }
}
