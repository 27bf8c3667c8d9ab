/*
 * Asset that lists car part bindings; its validation attributes require the array to be non-null
 * and non-empty.
 */
using com.beltelor.LORVARELLib.validations;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Cars.Customizable {
  public class CarPartGroup : ScriptableObject {
    [SerializeField, NotNull, NonEmpty] CarPartBinding[] _parts;
    public CarPartBinding[] parts => _parts;
  }
}
