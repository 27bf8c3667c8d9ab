/*
 * Base for colour assets. Each one carries a serialized GUID, exposed as a Guid, and a coin price
 * multiplier that defaults to 1. Subclasses decide how the colour is applied to a car's sprites
 * and Spine fragments through a material factory. UnityOptionColorData wraps an optional colour so
 * it can be serialized.
 */
using System;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.validations;
using JetBrains.Annotations;
using UnityEngine;
using Random = UnityEngine.Random;
using AdvancedInspector;

namespace Assets.Code.Cars.Customizable {
  public abstract class ColorData : ScriptableObject {
    /// <summary>
    /// GUID which provides a unique number for every color. This can
    /// be in theory used to persist your currently used color.
    /// </summary>
    [SerializeField, HideInInspector, NonEmpty, UniqueGuid] 
    byte[] _guid;
    public abstract void applyTo(CarPartSpritesBase sprites, CarMaterialFactory materialFactory);

    [Inspect, UsedImplicitly]
    public Guid guid {
      // new Guid(byte[]) needs exactly 16 bytes and throws ArgumentException otherwise.
      get { return new Guid(_guid); }
    }

    [SerializeField] float _coinPriceMultiplier = 1f;
    public float coinPriceMultiplier {
      get { return _coinPriceMultiplier; }
    }
  }

  [Serializable]
  public class UnityOptionColorData : com.beltelor.LORVARELLib.unity_serialization.UnityOption<ColorData> {
    public UnityOptionColorData(Option<ColorData> value) : base(value) {
    }
  }
}
