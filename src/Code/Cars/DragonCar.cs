/*
 * Drives a car whose velocity is set directly each physics step and which fires projectiles on a
 * timer, keeping its projectile tier and health in player preferences across levels. init loads
 * the saved level number, tier and health; when the new level directly follows the saved one,
 * health is restored, otherwise the tier drops to zero. upgradeDragon and downgradeDragon move the
 * tier and a count of active shields, which setActiveShields mirrors onto the shield objects.
 * updatePhysicsInner ramps vertical and forward speed and fires when the cooldown runs out, with
 * higher forward speed shortening the cooldown down to a floor.
 */
using System;
using Assets.modules.code_events.Events;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Cars {
  public class DragonCar : BaseCar, IMB_Start {
    /// <summary>
    /// With auto-movement off, updatePhysicsInner zeroes horizontal velocity and pins forward speed
    /// to its minimum.
    /// </summary>
    public void setMovingActive(bool active) => isAutoMoving = active;

    [SerializeField] [NotNull] private CarProjectileBinding[] projectiles;
    [SerializeField] [NotNull] private ParticleSystem prefireParticles;
    [SerializeField] private float verticalSpeedMin = 15, verticalSpeedMax = 50, verticalSpeedChangeRate = 10;
    [SerializeField] private float forwardSpeedMin = 10, forwardSpeedMax = 25, forwardSpeedChangeRate = 5;
    /// <summary>
    /// Lowest cooldown, in seconds, that speed scaling can produce.
    /// </summary>
    [SerializeField] [Range(0, 1)] private float fireCooldownBySpeedCap = 0.25f;

    [SerializeField] [NotNull] private Shield[] shields;

    [SerializeField] [NotNull] [AdvancedInspector.CreateDerived]
    private CodeEvent[] evtAfterFullUpgrade = CodeEvent.empty;

    /// <summary>
    /// Level number written by the previous init, used to tell whether the player advanced by
    /// exactly one level.
    /// </summary>
    private PrefVal<uint> prevPlayedLevelNumber;
    /// <summary>
    /// Saved index into projectiles, which also serves as the dragon's upgrade tier.
    /// </summary>
    private PrefVal<uint> currentProjectileIndex;
    /// <summary>
    /// Not saved, so it starts at zero whenever the component is created and shields appear only
    /// after upgrades.
    /// </summary>
    private uint currentAmmountOfShields;
    private uint maxProjectileIndex;
    private uint maxAmmountOfShields;

    private bool isAutoMoving = true;
    /// <summary>
    /// Starts at zero and fires only below zero, so the first shot comes on the second physics
    /// step.
    /// </summary>
    private float currentCooldown;
    private float currentVerticalSpeed;
    private float currentForwardSpeed;
    private PrefVal<uint> currentHealth;
    /// <summary>
    /// When present, this sprite shoot point replaces the binding's own shot position as the spawn
    /// point.
    /// </summary>
    private Option<Transform> carSpritesShootPosition;

    public void Start() {
      // upgradeDragon stops raising the tier at this index.
      maxProjectileIndex = (uint) (projectiles.Length - 1);
      maxAmmountOfShields = (uint) shields.Length;
      currentVerticalSpeed = verticalSpeedMin;
      currentForwardSpeed = forwardSpeedMin;

      carSpritesShootPosition =
        maybePlayerCar.flatMap(a => a.sprites.GetComponentOption<DragonShootPositionBinding>())
        .map(a => a.shootPosition);
    }

    public override void init(
      bool realPlayer, Option<WorldBinding.PlayerHp> startingHealth,
      Option<CarInitData> carInitData, Models.LevelNumber levelNumber
    ) {
      base.init(realPlayer, startingHealth, carInitData, levelNumber);

      prevPlayedLevelNumber = PrefVal.player.uinteger("prevPlayedLevelNumber", 0);
      currentProjectileIndex = PrefVal.player.uinteger("currentProjectileIndex", 0);
      // The starting health, or 1 when none is given, is passed as the default for the saved
      // health.
      currentHealth = PrefVal.player.uinteger(
        "currentHealth",
        startingHealth.fold(() => 1u, hp => hp.hp)
      );
      
      bool initialHealthSet = false;
      // Example: saved level 3 and now level 4 restores saved health; replaying 3 or jumping to 5
      // takes the else branch.
      if (levelNumber.value == prevPlayedLevelNumber.value + 1u) {
        initialHealthSet = true;
        foreach (var h in healthOpt) h.currentHealth.value = currentHealth.value;
      }
      else {
        // died on prev level
        currentProjectileIndex.value = 0u;
      }

      // Stored so the next init can make the same comparison.
      prevPlayedLevelNumber.value = (uint) levelNumber.value;

      foreach (var h in healthOpt)
        h.currentHealth.subscribe(gameObject, u => {
          // The closure reads the local flag, which is cleared right after subscribing, so only a
          // call made while subscribe runs can skip saving.
          if(!initialHealthSet)
            currentHealth.value = u;
        });

      initialHealthSet = false;
    }

    private void upgradeShield() {
      // Capped at shields.Length.
      if (currentAmmountOfShields < maxAmmountOfShields)
        currentAmmountOfShields++;
    }

    private void downgradeShield() {
      // No lower guard here; downgradeDragon only calls this with more than one shield active.
      currentAmmountOfShields--;
      setActiveShields();
    }

    private void setActiveShields() {
      uint active = currentAmmountOfShields;
      for (int i = 0; i < maxAmmountOfShields; i++) {
        // Shields turn on in array order: with 2 active, indices 0 and 1 show and the rest hide.
        shields[i].shield.SetActive(i + 1 <= active);
      }
    }

    [UsedImplicitly]
    public void upgradeDragon() {
      // Once at the top tier, further upgrades raise evtAfterFullUpgrade instead.
      if (currentProjectileIndex.value < maxProjectileIndex)
        currentProjectileIndex.value++;
      else
        evtAfterFullUpgrade.invoke();

      foreach (var shield in shields) {
        // A shield is added when the tier equals enableFromBulletLevel - 1, e.g.
        // enableFromBulletLevel 3 adds it on reaching tier 2.
        if (currentProjectileIndex.value == shield.enableFromBulletLevel - 1)
          upgradeShield();
      }
      setActiveShields();
    }

    [UsedImplicitly]
    public void downgradeDragon() {
      // Shields go first, down to one; after that each call drops a tier and resets forward speed.
      // At tier 0 with one shield nothing changes.
      if (currentAmmountOfShields > 1)
        downgradeShield();
      else if (currentProjectileIndex.value != 0) {
        currentProjectileIndex.value--;
        currentForwardSpeed = forwardSpeedMin;
      }
    }

    [UsedImplicitly]
    public void reduceForwardSpeed() => currentForwardSpeed = forwardSpeedMin;

    protected override void updatePhysicsInner(DriveMode driveMode, float tilt) {
      // Changing drive mode restarts vertical speed at the minimum; holding it raises speed by
      // verticalSpeedChangeRate per second up to the maximum.
      if (driveMode != lastDriveMode) {
        currentVerticalSpeed = verticalSpeedMin;
      }
      else {
        currentVerticalSpeed = Mathf.Clamp(
          currentVerticalSpeed + verticalSpeedChangeRate * Time.deltaTime, verticalSpeedMin, verticalSpeedMax
        );
      }

      float verticalSpeed = 0;
      if (driveMode == DriveMode.AccelerateForward) verticalSpeed = currentVerticalSpeed;
      if (driveMode == DriveMode.AccelerateBackward) verticalSpeed = -currentVerticalSpeed;

      currentForwardSpeed = isAutoMoving
        ? Mathf.Clamp(currentForwardSpeed + forwardSpeedChangeRate * Time.deltaTime, forwardSpeedMin, forwardSpeedMax)
        : forwardSpeedMin;

      body.velocity = new Vector2(isAutoMoving ? currentForwardSpeed : 0, verticalSpeed);

      if (currentCooldown < 0) {
        var projectile = projectiles[currentProjectileIndex.value];
        shootProjectile(projectile, this);

        // speedImpact is 1 at minimum forward speed and 0 at maximum: with min 10, max 25 and
        // speed 17.5 it is 0.5, halving a 1 second cooldown to 0.5.
        var speedImpact = 1 - ((currentForwardSpeed - forwardSpeedMin) / (forwardSpeedMax - forwardSpeedMin));
        currentCooldown = projectile.fireCooldown * speedImpact > fireCooldownBySpeedCap
          ? projectile.fireCooldown * speedImpact
          : fireCooldownBySpeedCap;
      }

      currentCooldown -= Time.deltaTime;
    }
    
    private void shootProjectile(CarProjectileBinding binding, BaseCar car) {
      if (binding.particles) binding.particles.Play(withChildren: true);

      var tr = binding.shotPosition;
      var shotDirection = tr.right;
      // Recoil impulse opposite to the shot, which travels along the binding's right axis.
      car.body.AddForce(-shotDirection * binding.pushBackForce, ForceMode2D.Impulse);

      // Only the spawn point and the prefire particles move to the sprite shoot point; the
      // direction still comes from the binding.
      var position = (carSpritesShootPosition.isSome ? carSpritesShootPosition.get : tr).position;
      foreach (var t in carSpritesShootPosition)
        prefireParticles.transform.position = t.position;

      var projectileInside = Instantiate(binding.projectilePrefab, position, Quaternion.identity);
      // The fire impulse is added on top of the car's velocity when this is set.
      if (binding.inheritCarVelocity) {
        projectileInside.body.velocity = car.body.velocity;
      }
      projectileInside.body.AddForce(shotDirection * binding.fireForce, ForceMode2D.Impulse);
    }

    [Serializable]
    private struct Shield {
      [NotNull] public GameObject shield;
      public uint enableFromBulletLevel;
    }
  }
}
