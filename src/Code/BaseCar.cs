// The game's car: a Rigidbody2D driven by the play screen's input each physics step, with its
// collisions and triggers as streams, its health, its loss and its reset after a revive.
using System.Collections.Generic;
using Assets.Code.Cars;
using Assets.Code.Cars.Customizable;
using Assets.Code.Cars.assets;
using Assets.Code.Utils;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using UnityEngine.Audio;

namespace Assets.Code {
  public abstract class BaseCar : MonoBehaviour {
    public enum DriveMode { Nothing, AccelerateForward, AccelerateBackward }
    public enum WheelieState { NONE, BACK, FRONT }

    public static DriveMode driveMode(bool forwards, bool backwards) =>
      forwards == backwards ? DriveMode.Nothing : forwards ? DriveMode.AccelerateForward : DriveMode.AccelerateBackward;

    // Which car the player drives in a level: its look, its parts and its sounds.
    public class CarLevelInitData {
      public readonly CarBinding binding;
      public readonly CarSprites.PartsForSingleCar parts;
      public readonly CarAudioDataSO audio;

      public CarLevelInitData(CarBinding binding, CarSprites.PartsForSingleCar parts, CarAudioDataSO audio) {
        this.binding = binding;
        this.parts = parts;
        this.audio = audio;
      }
    }

    public class CarInitData {
      public readonly CarLevelInitData levelData;
      public readonly AudioMixerGroup audioGroup;
      public readonly CarMaterialFactory carMaterialFactory;
      public readonly Color? color;

      public CarInitData(
        CarLevelInitData levelData, AudioMixerGroup audioGroup = null, CarMaterialFactory carMaterialFactory = null,
        Color? color = null
      ) {
        this.levelData = levelData;
        this.audioGroup = audioGroup;
        this.carMaterialFactory = carMaterialFactory;
        this.color = color;
      }
    }

    // The player's car look and sound, spawned on the body.
    public class PlayerCar {
      public readonly CarSprites sprites;
      public readonly CarAudioPlayer carAudioPlayer;
      public PlayerCar(CarSprites sprites, CarAudioPlayer carAudioPlayer) {
        this.sprites = sprites;
        this.carAudioPlayer = carAudioPlayer;
      }
    }

    // The car's health; at zero the car has lost.
    public class CarHealth {
      public readonly IRxRef<uint> currentHealth;
      public readonly uint startingHealth;
      public CarHealth(uint hp) { startingHealth = hp; currentHealth = RxRef.a(hp); }

      public void addHealth(int hp) => currentHealth.value = (uint) Mathf.Max(0, (int) currentHealth.value + hp);
    }

    [SerializeField] Rigidbody2D _body;
    [SerializeField] float _maxSpeed = 20, _tiltStrength = 10, _maxTiltSpeed = 200;
    [SerializeField] bool _canRevive = true;

    readonly Subject<Collision2D> _collisions = new Subject<Collision2D>();
    readonly Subject<Collider2D> _carTrigger = new Subject<Collider2D>();
    readonly Subject<Unit> _finishTrigger = new Subject<Unit>(), _onFixedUpdate = new Subject<Unit>();
    readonly Dictionary<Renderer, Material> originalMaterials = new Dictionary<Renderer, Material>();

    public Rigidbody2D body => _body;
    public float maxSpeed { get => _maxSpeed; set => _maxSpeed = value; }
    public float tiltStrength => _tiltStrength;
    public float maxTiltSpeed => _maxTiltSpeed;
    // Speed-ups that triggers give: a multiplier until a time; 1 is none.
    float boostMultiplier = 1, boostUntil;
    public void speedBoost(float multiplier, float duration) { boostMultiplier = multiplier; boostUntil = Time.time + duration; }
    protected float calculatedBoost => Time.time < boostUntil ? boostMultiplier : 1;
    protected float calculatedMaxSpeed => _maxSpeed * calculatedBoost;

    public bool initialized { get; private set; }
    public bool realPlayer { get; private set; }
    public bool lost { get; set; }
    public bool flippedOver { get; protected set; }
    // True once the player has given any drive input.
    public bool startedDriving { get; private set; }
    public DriveMode driveModeForSounds { get; protected set; }
    // The drive mode of the previous physics step.
    protected DriveMode lastDriveMode { get; private set; }
    // Physics steps since a wheel last touched something.
    protected int lastWheelCollision;
    protected bool _wheelPositionsLocked;
    public bool wheelPositionsLocked => _wheelPositionsLocked;
    public bool materialChanged { get; private set; }

    public Option<CarHealth> healthOpt { get; private set; } = Option<CarHealth>.None;
    public Option<PlayerCar> maybePlayerCar { get; private set; } = Option<PlayerCar>.None;

    public IObservable<Collision2D> collisions => _collisions;
    public IObservable<Collider2D> carTrigger => _carTrigger;
    // The car reached the level's Finish object.
    public IObservable<Unit> finishTrigger => _finishTrigger;
    public IObservable<Unit> onFixedUpdate => _onFixedUpdate;

    public bool canRevive<A>(A _) => _canRevive;
    // Cars whose engine makes no sound.
    public virtual bool disableCarAudio => false;

    public virtual void init(
      bool realPlayer, Option<WorldBinding.PlayerHp> startingHealth, Option<CarInitData> carInitData,
      Models.LevelNumber levelNumber
    ) {
      initialized = true;
      this.realPlayer = realPlayer;
      healthOpt = startingHealth.map(hp => new CarHealth(hp.hp));
      foreach (var health in healthOpt) health.currentHealth.subscribe(gameObject, hp => { if (hp == 0) lost = true; });

      var obs = body.gameObject.EnsureComponent<Collision2DObs>();
      obs.collisionEnter.subscribe(gameObject, _collisions.push);
      body.gameObject.EnsureComponent<TriggerEnter2D>().triggerEnter.subscribe(gameObject, c => {
        _carTrigger.push(c);
        if (c.gameObject.name == "Finish") _finishTrigger.push(F.unit);
      });

      foreach (var data in carInitData) {
        var level = data.levelData;
        var sprites = Instantiate(level.binding.sprites, body.transform, false);
        sprites.spawnCarParts(new CarSprites.LoaderArgs(level.parts, Option<UnityLayer>.None, data.carMaterialFactory));
        if (data.color.HasValue)
          foreach (var r in sprites.GetComponentsInChildren<SpriteRenderer>(true)) r.color = data.color.Value;
        var audio = new CarAudioPlayer(this, data.audioGroup, level.audio);
        if (disableCarAudio) audio.forcedMaxVolume = F.some(0f);
        maybePlayerCar = F.some(new PlayerCar(sprites, audio));
      }
    }

    // One physics step with the player's input.
    public void updatePhysics(DriveMode driveMode, float tilt) {
      if (driveMode != DriveMode.Nothing) startedDriving = true;
      driveModeForSounds = driveMode;
      updatePhysicsInner(driveMode, tilt);
      lastDriveMode = driveMode;
      _onFixedUpdate.push(F.unit);
    }

    protected abstract void updatePhysicsInner(DriveMode driveMode, float tilt);

    // Turns the body by tilt (-1..1) times strength, up to maxSpeed degrees a second.
    protected static void handleTilt(float tilt, float strength, float maxSpeed, Rigidbody2D body) =>
      handleTilt(tilt, strength, maxSpeed, body, true, true);
    // Only where the body may still turn that way: positive tilt (counter-clockwise) or negative.
    protected static void handleTilt(
      float tilt, float strength, float maxSpeed, Rigidbody2D body, bool canTiltPositive, bool canTiltNegative
    ) {
      if (Mathf.Approximately(tilt, 0) || (tilt > 0 ? !canTiltPositive : !canTiltNegative)) return;
      if (Mathf.Abs(body.angularVelocity) < maxSpeed || Mathf.Sign(body.angularVelocity) != Mathf.Sign(tilt))
        body.AddTorque(tilt * strength);
    }

    // Speed as a part of the maximum speed, 0..1.
    public float getCurrentSpeedRatio() => _maxSpeed <= 0 ? 0 : Mathf.Clamp01(body.velocity.magnitude / _maxSpeed);

    // After a revive: the car stands still, has not lost, and has its health back.
    public virtual void resetState() {
      lost = false;
      flippedOver = false;
      foreach (var rb in GetComponentsInChildren<Rigidbody2D>()) {
        rb.velocity = Vector2.zero;
        rb.angularVelocity = 0;
      }
      foreach (var health in healthOpt) health.currentHealth.value = health.startingHealth;
    }

    // Scales gravity on every body of the car.
    public void setGravityScale(float scale) { foreach (var rb in GetComponentsInChildren<Rigidbody2D>()) rb.gravityScale = scale; }

    public void setMaterial(Material material) {
      foreach (var r in GetComponentsInChildren<Renderer>(true)) {
        if (!originalMaterials.ContainsKey(r)) originalMaterials[r] = r.sharedMaterial;
        r.sharedMaterial = material;
      }
      materialChanged = true;
    }

    public void restoreMaterial() {
      foreach (var kv in originalMaterials) if (kv.Key) kv.Key.sharedMaterial = kv.Value;
      originalMaterials.Clear();
      materialChanged = false;
    }
  }
}
