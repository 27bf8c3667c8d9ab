/*
 * Builds the firefighter play-screen controls on top of the standard play UI. A water button turns
 * the car's cannon on while pressed and off when released. A monkey button spawns a random monkey
 * prefab near the car. The monkey button depends on a cannon's active target; if the car has no
 * cannon of its own, a non-rotating one is added to the car body just to track targets. A
 * per-frame check turns that target state into monkeyOn and monkeyOff events, firing only when it
 * changes.
 */
using System;
using Assets.Code.Firefighters;
using com.beltelor.LORVARELGame.Components.Controller;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Events;
using Unit = com.beltelor.LORVARELLib.Functional.Unit;

namespace Assets.Code.Screens.PlayUI {
public class FirefighterPlayUI : StandardPlayUI {
  [SerializeField] Vector3 mokeySpawnOffset;
  [SerializeField] float monkeySpawnDelay = 1;
  [SerializeField, NotNull] GameObject[] monkeys;
  [SerializeField, NotNull] UIClickForwarder monkey;
  [SerializeField, NotNull] UIClickForwarder water;
  [SerializeField, NotNull] UnityEvent monkeyOn;
  [SerializeField, NotNull] UnityEvent monkeyOff;

  public new class Init : StandardPlayUI.Init {
    readonly FirefighterPlayUI backing;

    /// <summary>
    /// Starts at -1 so the first click passes the delay check whenever Time.time is at least the
    /// delay minus one; with the default delay of 1 that is any time from zero on.
    /// </summary>
    float lastSpawnTime = -1;
    /// <summary>
    /// Starts true, so if there is no target on the first frame monkeyOff fires at once, while a
    /// target that is already present fires nothing until it is lost.
    /// </summary>
    bool previousActive = true;

    public Init(FirefighterPlayUI backing, StandardPlayUIConstructorParams parameters) : base(backing, parameters) {
      this.backing = backing;
      var car = parameters.car;

          var maybeCannon = F.opt(car.GetComponentInChildren<FirefighterCannon>());
          backing.water.gameObject.SetActive(maybeCannon.isSome);
          foreach (var cannon in maybeCannon) {
            cannon.init(car.body, rotateToTarget:true);

            var playUIButton = new PlayUIButton(
              backing, new[] {backing.water.gameObject}, new[] {InputController.playerActions.x},
              null, () => actionsActive.value
            );

            playUIButton.onUp.subscribe(
              backing.gameObject, _ => cannon.enableCannon(enable: false)
            );

            playUIButton.onDown.subscribe(
              backing.gameObject, _ => cannon.enableCannon(enable: true)
            );
          }

          var cannonForMonkey = maybeCannon.getOrElse(() => {
            var cannon = car.body.gameObject.EnsureComponent<FirefighterCannon>();
            cannon.init(car.body, rotateToTarget:false);
            return cannon;
          });

          var monkeyButton = new PlayUIButton(
            backing, new[] {backing.monkey.gameObject}, new[] {InputController.playerActions.y}, 
            null, () => actionsActive.value
          );

          monkeyButton.onClick.subscribe(
            backing.gameObject, _ => {
              if (!cannonForMonkey.activeTarget) return;
              // Rate limit: with monkeySpawnDelay 1 and a spawn at 5.0, every click before 6.0 is
              // ignored.
              if (Time.time < lastSpawnTime + backing.monkeySpawnDelay) return;
              
              lastSpawnTime = Time.time;
              
              var position = car.body.transform.position + backing.mokeySpawnOffset;

              UnityEngine.Object.Instantiate(backing.monkeys.random().get, position, Quaternion.identity);
            }
          );
          
          ASync.EveryFrame(backing, () => {
            setMonkeyActive(cannonForMonkey.activeTarget);
            return true;
          });
    }

    void setMonkeyActive(bool active) {
      if (active == previousActive) return;
      previousActive = active;
      if (active) {
        backing.monkeyOn.Invoke();
      } else {
        backing.monkeyOff.Invoke();
      }
    }
  }
}
}
