using com.tinylabproductions.TLPLib.Extensions;
using com.tinylabproductions.TLPLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;

// ReSharper disable CompareOfFloatsByEqualityOperator
namespace Assets.Code {
  public class TankCannonBinding : MonoBehaviour {
    [NotNull] public Transform cannon;
    [NotNull] public GameObject cannonTargetGraphics;
    public float minRotateBy, maxRotateBy;
  }
}
