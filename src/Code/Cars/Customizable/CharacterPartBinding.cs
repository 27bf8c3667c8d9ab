/*
 * Accessory binding for characters that exposes itself through asCharacter, so callers can reach
 * the character type without a cast, and adds a scale multiplier for open cars.
 */
using AdvancedInspector;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Cars.Customizable
{
  public class CharacterPartBinding : AccessoryPartBinding {
    /// <summary>
    /// The property is get-only, so the constructor is the only place it can be set.
    /// </summary>
    CharacterPartBinding() {
      asCharacter = F.some(this);
    }

    const string GROUP_SCALE_MULTIPLIERS = "Scale Multipliers";
    [SerializeField, Descriptor(Name = "Open cars"), Group(GROUP_SCALE_MULTIPLIERS)] float _scaleMultiplierForOpenCars = 1f;
    public float scaleMultiplierForOpenCars => _scaleMultiplierForOpenCars;

    public override Option<CharacterPartBinding> asCharacter { get; }
  }
}
