/*
 * Abstract ScriptableObject base for part categories, holding the title shown on customization
 * separators and the selection tab; subclasses decide whether the part can be removed.
 */
using com.beltelor.LORVARELLib.Logger;
using AdvancedInspector;
using Assets.Code.Cars.Customizable;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Functional;
using JetBrains.Annotations;
using Smooth.Pools;
using UnityEngine;

namespace Assets.Code.Cars.Customizable {
  public abstract class CarPartType : ScriptableObject {
    [SerializeField, NotNull, Help(HelpType.Information, "Shown on customization screen separators")]
    string _partTitle;

    [SerializeField, Help(HelpType.Information, "Which tab type is shown in")]
    CarPartSelectionTab _selectionTab = CarPartSelectionTab.Accessories;

    public string partTitle => _partTitle;
    public CarPartSelectionTab selectionTab => _selectionTab;

    public abstract bool removable { get; }
  }

  public abstract class CarPartTypeWithOrder : CarPartType {
    [SerializeField, Help(HelpType.Information, "Defines a part order in a car, higher goes on top of a lower")]
    uint _partOrderInCar;

    public uint partOrderInCar => _partOrderInCar;
  }
}
