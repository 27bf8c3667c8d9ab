/*
 * Attaches a configured object to the current train or to one of its wagons when the event fires,
 * by reading the active car from PlayScreen and handing the object, offset, tween time and place
 * index to TrainCar.placeToTrain.
 */
using AdvancedInspector;
using Assets.Code.Cars;
using Assets.Code.Screens;
using Assets.modules.code_events.Events;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using UnityEngine;

namespace Assets.Code.events
{

[AddComponentMenu("")]
public class CodeEventPlaceToTrain : CodeEvent
{
  [SerializeField]
  [Help(AdvancedInspector.HelpType.None, "0 - train; [1 - n] - wagons")]
  int trainPlace;

  [SerializeField]
  GameObject objectToPlace;

  [SerializeField]
  Vector3 offset;

  [SerializeField]
  float tweenToOffsetTime;

  public override void onEvent()
  {
    Option<TrainCar> trainCar =
      PlayScreen.carInstance
      .flatMap(car => F.opt(car as TrainCar));

    // When the active car is not a TrainCar, this only logs an error, and the loop below then does
    // nothing.
    if (trainCar.isNone) Log.d.error($"Car is not {typeof(TrainCar)}", this);

    foreach (TrainCar car in trainCar)
    {
      car.placeToTrain(objectToPlace, offset, tweenToOffsetTime, trainPlace);
    }
  }
}
}
