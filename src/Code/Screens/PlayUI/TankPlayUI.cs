/*
 * Extends the standard overlay with a cannon. validateCar finds the projectile binding, first on
 * the car sprites and then on the car's children. Init wires a fire button that is checked every
 * frame and gated by actionsActive. It also runs a per-frame cooldown that fills fireImage, and
 * starts a volley coroutine whenever the button is down and the cooldown has expired. Update
 * forwards to the onUpdate event, and Dispose detaches it.
 */
using System;
using System.Collections;
using Assets.modules.code_events.Events;
using Assets.modules.module_sounds;
using com.beltelor.LORVARELGame.Components.Controller;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.dispose;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using InControl;
using JetBrains.Annotations;
using com.beltelor.LORVARELLib.Logger;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens.PlayUI {
  public class TankPlayUI : StandardPlayUI, IMB_Update {
    [SerializeField, NotNull] UIClickForwarder fireClick;
    [SerializeField, NotNull] Image fireImage;

    /// <summary>
    /// Returns Right with the binding found on the sprite body first, falling back to the physics
    /// car's children. Returns Left with an ErrorMsg naming both sources only when neither has one.
    /// </summary>
    public Either<ErrorMsg,CarProjectileBinding> validateCar(
      BaseCar carPhysics, Option<CarSprites> maybeCarSprites
    ) {
      var carSpriteProjectile = maybeCarSprites.flatMap(a => a.getBodyComponentOption<CarProjectileBinding>());
      var maybeBinding = carSpriteProjectile || carPhysics.GetComponentInChildrenOption<CarProjectileBinding>();

      return maybeBinding.toRight(() => new ErrorMsg(
        $"Can't find {nameof(CarProjectileBinding)} on {maybeCarSprites} nor on {carPhysics}!", this));
    }

    public class Init : StandardPlayUI.Init, IDisposable {
      /// <summary>
      /// Hides the base backing with the TankPlayUI type, so fireClick and fireImage can be
      /// reached.
      /// </summary>
      new readonly TankPlayUI backing;
      protected readonly DisposableTracker tracker = new DisposableTracker();

      /// <summary>
      /// Starts at 0, and firing requires a value below 0. The first shot is therefore possible
      /// only after onUpdate has subtracted at least one frame's deltaTime.
      /// </summary>
      private float currentCooldown;
      private readonly float fireCooldown;

      private readonly Subject<Unit> editorFireClick = new Subject<Unit>();

      public Init(
        [NotNull] TankPlayUI backing, 
        StandardPlayUIConstructorParams parameters, 
        CarProjectileBinding projectileBinding
      ) : base(backing, parameters) {
        this.backing = backing;
        // The unsubscribe is tracked, so Dispose detaches onUpdate from the backing component and
        // no stale handler is left.
        backing.onUpdate += onUpdate;
        tracker.track(new Subscription(() => {
          if (Log.d.isDebug()) Log.d.debug($"Unsubscribing from handlers: {this}");
          backing.onUpdate -= onUpdate;
        }));

        fireCooldown = projectileBinding.fireCooldown;

        // A single particle instance is reused for every shot. Parenting with worldPositionStays
        // false and then zeroing the local rotation and position places it exactly at
        // shotPosition.
        var particles = Instantiate(projectileBinding.particles);
        particles.transform.SetParent(projectileBinding.shotPosition, false);
        particles.transform.localRotation = Quaternion.identity;
        particles.transform.localPosition = Vector3.zero;

        PlayUIButton fireButton = new PlayUIButton(
          backing, new[] { backing.fireClick.gameObject },
          new[] { InputController.playerActions.x, InputController.playerActions.zeroKey },
          null,
          () => actionsActive.value
        );

        // The cooldown resets when a volley starts, not when it finishes. If fireCooldown is
        // shorter than projectileCount times projectileShootingRate, volleys can overlap.
        tracker.track(ASync.EveryFrame(backing, () => {
          if (fireButton.isDown && currentCooldown < 0f) {
            backing.StartCoroutine(fireCannon(projectileBinding, parameters.car));
            currentCooldown = projectileBinding.fireCooldown;
            particles.Play();
          }
          return true;
        }));
      }

      void onUpdate() {
        currentCooldown -= Time.deltaTime;
        // With fireCooldown 2, a currentCooldown of 2 gives fill 0 and 1 gives 0.5. Any value of 0
        // or less clamps to 1, so the image fills as the cooldown runs out.
        backing.fireImage.fillAmount = Mathf.InverseLerp(fireCooldown, 0f, currentCooldown); 
        if (Input.GetKey(KeyCode.Keypad0)) editorFireClick.push(F.unit);
      }

      /// <summary>
      /// Plays the sounds, only when sounds are enabled, and invokes the shoot event once per
      /// volley. It then fires projectileCount shots spaced by projectileShootingRate, reusing one
      /// WaitForSeconds. For example, 3 shots at 0.1 fire at 0, 0.1 and 0.2 seconds.
      /// </summary>
      static IEnumerator fireCannon(CarProjectileBinding binding, BaseCar car) {
        var waitForSeconds = new WaitForSeconds(binding.projectileShootingRate);
        foreach (var soundInfo in binding.shootingSound.value) {
          if (Assets.modules.module_sounds.AudioSettings.soundsEnabled.value) soundInfo.play();
        }
        binding.onShootCodeEvent.invoke();

        for (var i = 0; i < binding.projectileCount; i++) {
          shootProjectile(binding, car);
          yield return waitForSeconds;
        }
      }

      /// <summary>
      /// shotPosition.right is the barrel direction. Each projectile gives the car an opposite
      /// recoil impulse. When inheritCarVelocity is set, the car's velocity is applied first and
      /// the fire impulse adds on top of it.
      /// </summary>
      static void shootProjectile(CarProjectileBinding binding, BaseCar car) {
        var carDirection = binding.shotPosition.right;
        car.body.AddForce(-carDirection * binding.pushBackForce, ForceMode2D.Impulse);
        var projectile = UnityEngine.Object.Instantiate(binding.projectilePrefab);
        projectile.transform.position = binding.shotPosition.position;
        projectile.changeImageRotation(binding.shotPosition.rotation);
        if (binding.inheritCarVelocity) {
          projectile.body.velocity = car.body.velocity;
        }
        projectile.body.AddForce(carDirection * binding.fireForce, ForceMode2D.Impulse);
      }

      public void Dispose() {
        tracker.Dispose();
      }
    }

    event Action onUpdate;
    /// <summary>
    /// The null-conditional call makes Update a no-op when no Init has subscribed.
    /// </summary>
    public void Update() {
      onUpdate?.Invoke();
    }
  }
}
