/*
 * Defines a Unity asset, created from the Game/Cars Group menu, holding a non-empty car binding
 * array exposed read-only as an enumerable.
 */
using System.Collections.Generic;
using com.beltelor.LORVARELLib.validations;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Cars {
  [CreateAssetMenu(menuName = "Game/Cars Group")][AdvancedInspector.AdvancedInspector(true)]
  public class CarsGroup : ScriptableObject {
    [SerializeField, NotNull, NonEmpty] CarBinding[] _cars;

    public IEnumerable<CarBinding> cars => _cars;
  }
}
