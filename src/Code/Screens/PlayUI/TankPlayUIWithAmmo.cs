/*
 * Adds an ammo-gated airstrike to the tank play UI. The collected-ammo count fills a block bar and
 * sets the airstrike icon colour. Once the count reaches the cap, the airstrike button or the
 * playerActions.y input becomes usable. Pressing it spends all ammo and spawns the airstrike at
 * the car.
 */
using System;
using Assets.Code.Screens.PlayUI;
using Assets.modules.legacy_block_bar;
using com.beltelor.LORVARELGame.Components;
using com.beltelor.LORVARELGame.Components.Controller;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.dispose;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.Utilities;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens.PlayUI {
  public class TankPlayUIWithAmmo : TankPlayUI {
    [SerializeField, NotNull] private GameObject airstrikePrefab;
    [SerializeField, NotNull] private UIClickForwarder airstrikeButton;
    [SerializeField, NotNull] private BlockBar ammoBar;
    [SerializeField, NotNull] private Image aistrikeImage;
    [SerializeField] private Color inactiveAirstrikeColor;
    [SerializeField] private Color activeAirstrikeColor;

    [SerializeField] private uint maxAmmo = 5;

    public new class Init : TankPlayUI.Init {
      public Init(
        TankPlayUIWithAmmo backing, StandardPlayUIConstructorParams parameters, IRxRef<uint> ammoCollectibles,
        CarProjectileBinding projectileBinding
      ) : base(backing, parameters, projectileBinding) {
        // The cap is copied once here, so changing the serialized field afterwards does not change
        // the bar or the checks below.
        var maxAmmo = backing.maxAmmo;

        backing.ammoBar.maxActions = maxAmmo;
        backing.aistrikeImage.color = backing.inactiveAirstrikeColor;

        ammoCollectibles.subscribe(
          backing.gameObject,
          ammoCount => {
            // The bar follows the count but never goes past the cap; with maxAmmo 5, a count of 7
            // shows 5 blocks.
            backing.ammoBar.activeActions = ammoCount < maxAmmo ? ammoCount : maxAmmo;

            backing.aistrikeImage.color = ammoCount >= maxAmmo
              ? backing.activeAirstrikeColor
              : backing.inactiveAirstrikeColor;
          }
        );

        // Usable only while play actions are active and the count is at least maxAmmo, the same
        // test that picks the active icon colour.
        var airstrikeButton = new PlayUIButton(
          backing, new[] { backing.airstrikeButton.gameObject },
          new[] { InputController.playerActions.y }, null,
          () => actionsActive.value && !(ammoCollectibles.value < maxAmmo)
        );

        airstrikeButton.onClick.subscribe(
          backing.gameObject, _ => {
            // Resetting to 0 spends the whole stock, and the subscription above then empties the
            // bar and dims the icon.
            ammoCollectibles.value = 0;

            UnityEngine.Object.Instantiate(
              backing.airstrikePrefab, parameters.car.body.transform.position, Quaternion.identity
            );
          }
        );
      }
    }
  }
}
