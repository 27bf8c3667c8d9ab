/*
 * Copies the rotation of a car's two driving wheels onto the visual wheel transforms every frame.
 * init receives optional left and right wheels and stores them. Update then copies each present
 * wheel's local rotation to every transform in the matching array, skipping any side without a
 * wheel. Inspector validation flags the component when both arrays are empty.
 */
using System.Collections.Generic;
using AdvancedInspector;
using Assets.Code.Cars.Customizable;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Utilities;
using JetBrains.Annotations;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Code.CarVisuals {
  [Help(HelpType.Warning, "This script must be referenced in CarPartSprites to take effect.")]
  public class BodyWheelsInitializer : CarPartInitializer, IMB_Update, OnObjectValidate {
    [SerializeField, NotNull] private Transform[] leftWheels;
    [SerializeField, NotNull] private Transform[] rightWheels;
    
    public IEnumerable<ErrorMsg> onObjectValidate(Object containingComponent) {
      if (leftWheels.isEmpty() && rightWheels.isEmpty()) {
        yield return new ErrorMsg($"No wheels set for {nameof(BodyWheelsInitializer)}!", this);
      }
    }

    private Option<Transform> leftWheelOpt  = Option<Transform>.None;
    private Option<Transform> rightWheelOpt = Option<Transform>.None;
    
    /// <summary>
    /// Warnings are logged before storing. A missing wheel is still stored as None, so Update
    /// leaves that side's transforms untouched.
    /// </summary>
    public override void init(Option<Transform> maybeLeftWheel, Option<Transform> maybeRightWheel) {
      warnIfEmpty("left wheel", maybeLeftWheel, leftWheels);
      warnIfEmpty("right wheel", maybeRightWheel, rightWheels);
      leftWheelOpt  = maybeLeftWheel;
      rightWheelOpt = maybeRightWheel;
    }

    private void warnIfEmpty(string name, Option<Transform> maybeWheel, Transform[] transforms) {
      if (maybeWheel.isNone && transforms.nonEmpty()) {
        Log.d.error($"{name} transforms were set, but we were not given a wheel", this);
      }
    }

    public void Update() {
      // The outer foreach iterates the Option: it runs once when a wheel is held and not at all
      // otherwise, so it stands in for an explicit presence check.
      foreach (var leftWheel in leftWheelOpt) 
      foreach (var transform in leftWheels) 
        transform.localRotation = leftWheel.localRotation;
      foreach (var rightWheel in rightWheelOpt) 
      foreach (var transform in rightWheels) 
        transform.localRotation = rightWheel.localRotation;
    }
  }
}
