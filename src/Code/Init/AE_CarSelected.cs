/*
 * Defines the analytics event recorded when a player selects a car. It turns the car name into the
 * Google Analytics, Firebase and Flurry payload formats, so one event object can feed all three
 * trackers.
 */
using System;
using System.Collections.Generic;
using com.beltelor.GoogleAnalytics;
using com.beltelor.LORVARELLib.Android.Bindings.com.google.firebase.analytics;
using com.beltelor.LORVARELLib.Components.DebugConsole;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Init;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.dispose;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using Action = System.Action;
using static UnityEngine.Object;

// ReSharper disable once CheckNamespace
namespace Assets.Code.Init {
  public class AE_CarSelected : IConvertableToGAEvent, IFirebaseEvent, IFlurryEvent {
    public readonly string car;

    public string eventName => "car_selected";

    public AE_CarSelected(string car) {
      this.car = car;
    }

    public GAEvent toGA() => new GAEvent(eventName, "selected", car);

    /// <summary>
    /// Only the value is trimmed (Trim.ValueOnly), so the key "car" is sent unchanged.
    /// </summary>
    public IDictionary<string, OneOf<string, long, double>> firebaseParams() =>
      FirebaseEvent.createEmptyParams().addAnd(
        "car", car.firebaseParam(FirebaseEvent.Trim.ValueOnly)
      );

    /// <summary>
    /// Flurry receives the car name untrimmed under the same key.
    /// </summary>
    public IDictionary<string, string> flurryParams() =>
      FlurryEvent.createEmptyParams().addAnd("car", car);
  }
}
