/*
 * Groups a tank's cannon transform, its target graphics and a rotation range for other code to
 * read; it has no behaviour of its own.
 */
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Reactive;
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
