/*
 * Reports whether any 2D collider with the cargo tag overlaps a circle around checkCenter, and
 * exposes a configurable coin multiplier.
 */
using System.Linq;
using com.beltelor.LORVARELLib.Components.Interfaces;
using UnityEngine;

namespace Assets.Code {
[AdvancedInspector.AdvancedInspector(true)]
public class CargoDeliveryChecker : MonoBehaviour, IMB_OnDrawGizmosSelected {
  [SerializeField] Transform checkCenter;
  [SerializeField] float checkRadius;
  [SerializeField, AdvancedInspector.TextField(AdvancedInspector.TextFieldType.Tag)]
  string cargoTag;

  [SerializeField] float _coinMultiplierOnFailure = .1f;
  public float coinMultiplierOnFailure => _coinMultiplierOnFailure;

  /// <summary>
  /// Runs a fresh overlap query on every read; an unassigned checkCenter makes it throw.
  /// </summary>
  [AdvancedInspector.Inspect, AdvancedInspector.ReadOnly]
  public bool hasCargo =>
    Physics2D.OverlapCircleAll(checkCenter.position, checkRadius).Any(
      c => c.gameObject.CompareTag(cargoTag)
    );

  /// <summary>
  /// Empty, so selecting the object draws no gizmo.
  /// </summary>
  public void OnDrawGizmosSelected() {
  }
}
}
