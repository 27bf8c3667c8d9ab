/*
 * Part type whose removability comes from a per-asset flag, false unless it is ticked.
 */
using Assets.Code.Cars;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Cars.Customizable {
  public class RemovableCarPartType : CarPartTypeWithOrder {
    [SerializeField] bool _removable;
    public override bool removable { get { return _removable; } }
  }
}
