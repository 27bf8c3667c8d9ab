/*
 * Drives a skateboard on top of the Car base. init subscribes to left-wheel collisions, car
 * triggers and fixed updates, and each physics step keeps the board within maxTiltAngle of upright
 * and publishes velocity and railing state through reactive values. Railing contacts record the
 * rail's tag, which soundControl later uses to pick a looping sound for that tag. A requested loop
 * starts at once, while a request for no sound only starts a countdown of fixed updates before the
 * current loop stops.
 */
using System;
using AdvancedInspector;
using Assets.Code;
using Assets.Code.Utils;
using static Assets.Code.WorldBinding;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using Assets.modules.module_sounds;
using JetBrains.Annotations;
using unity_setting_handles;
using UnityEngine;
using static com.beltelor.LORVARELLib.Extensions.GameObjectExts;
using Cars = Assets.Code.Cars;
using Models = Assets.Code.Models;

public class SkateboardCar : Car {
  [SerializeField] private float maxTiltAngle = 45;

  [SerializeField] private GameObject[] disableWhileFellDown, enableWhileInvulnerable;

  [SerializeField, TextField(TextFieldType.Tag)]
  private string[] railingTags;

  [SerializeField, NotNull] private SoundEffectPlayer jumpSound, landSound;
  [SerializeField, NotNull] private ContinuousSoundPlayer ridingSound;
  
  [Serializable]
  struct TagRailSound {
    [SerializeField, NotNull] ContinuousSoundPlayer _railSound;
    [SerializeField, TextField(TextFieldType.Tag)] string _tag;

    public ContinuousSoundPlayer railSound => _railSound;
    public string tag => _tag;
  }

  [SerializeField, NotNull] private TagRailSound[] railSounds;

  /// <summary>
  /// The loop now playing; realSetNewContinuousSound is the only place it changes.
  /// </summary>
  Option<ContinuousSoundPlayer> currentSound = F.none<ContinuousSoundPlayer>();
  
  // Disables the continuous sound after a while. Gets set to
  // DISABLE_RAIL_SOUND_AFTER_FRAMES every time no sound is requested.
  int disableRailSoundAfterFrames;

  private readonly IRxRef<bool> _isRailing = RxRef.a(false);
  private readonly IRxRef<float> _carVelocity = RxRef.a(0f);

  private readonly Subject<Unit> _obstacleHit = Subject.a<Unit>();
  // Reset at the end of every physics update.
  private bool railingThisFrame;
  private const int DISABLE_RAIL_SOUND_AFTER_FRAMES = 4;

  public IRxVal<bool> isRailing => _isRailing;
  public IRxVal<float> carVelocity => _carVelocity;
  public IObservable<Unit> obstacleHit => _obstacleHit;

  /// <summary>
  /// Tag of the rail the left wheel last touched; a left-wheel collision with any other collider
  /// clears it.
  /// </summary>
  private readonly IRxRef<Option<string>> railTag = RxRef.a(Option<string>.None);

  public override void init(bool realPlayer, Option<PlayerHp> startingHealth, 
    Option<BaseCar.CarInitData> carInitData, Models.LevelNumber levelNumber
  ) {
    base.init(realPlayer, startingHealth, carInitData, levelNumber);

    leftWheel.gameObject.EnsureComponent<Collision2DObs>().collisionEnterStay
    .subscribe(gameObject, c => {
      // Any railing contact since the previous physics step marks railing; the flag is cleared
      // only in updatePhysicsInner.
      if (checkRailing(c)) {
        railTag.value = c.transform.tag.some();
        railingThisFrame = true;
      } else {
        railTag.value = Option<string>.None;
      }
    });

    carTrigger.subscribe(gameObject, c => {
      if (c.CompareTag(Tags.skateboard_obstacle)) {
        _obstacleHit.push(F.unit);
      }
    });

    onFixedUpdate.subscribe(gameObject, _ => {
        // Counting down from DISABLE_RAIL_SOUND_AFTER_FRAMES, the loop stops on the fourth fixed
        // update after the last request for no sound; zero means no countdown is running.
        if (disableRailSoundAfterFrames > 0) {
          disableRailSoundAfterFrames--;
          if (disableRailSoundAfterFrames == 0) realSetNewContinuousSound(F.none<ContinuousSoundPlayer>());
        }
      }
    );
  }

  /// <summary>
  /// True when the collider carries any of railingTags; an empty list gives false.
  /// </summary>
  bool checkRailing(Collision2D collision) {
    var railing = false;
    foreach (var tag in railingTags)
      if (collision.collider.CompareTag(tag)) {
        railing = true;
        break;
      }
    return railing;
  }

  protected override void updatePhysicsInner(DriveMode driveMode, float tilt, bool wheelsInAir) {
    // Just to update rigidbody angle and able to fall down.
    base.updatePhysicsInner(driveMode, 0, wheelsInAir);
    _carVelocity.value = body.velocity.magnitude;

    var angle = body.transform.eulerAngles.z;
    // eulerAngles.z lies in 0 to 360, so an angle from 90 to 270 means the board is on its side or
    // upside down.
    flippedOver = angle >= 90 && angle <= 270;

    // Past the limit the board is pushed back: with maxTiltAngle 45, an angle of 60 gets negative
    // torque and 300 (that is, -60) gets positive torque. Angles within 45 of upright, and exactly
    // 180, go to handleTilt.
    if (angle < 180 && angle > maxTiltAngle) {
      body.AddTorque(-tiltStrength * 0.5f);
    } else if (angle > 180 && angle < 360 - maxTiltAngle) {
      body.AddTorque(tiltStrength * 0.5f);
    } else {
      handleTilt(tilt, tiltStrength, maxTiltSpeed, body,
        (angle > 90 || angle < maxTiltAngle),
        (angle < 270 || angle > 360 - maxTiltAngle));
    }

    // Publishes whether any railing contact arrived since the last step, then clears the flag for
    // the next step.
    _isRailing.value = railingThisFrame;
    railingThisFrame = false;
  }

  public void setKnockedDownState(bool isKnockedDown) {
    foreach (var item in disableWhileFellDown) item.SetActive(!isKnockedDown);
  }

  public void setInvulnerabilityState(bool isInvulnerable) {
    foreach (var item in enableWhileInvulnerable) item.SetActive(isInvulnerable);
  }

  public void soundControl(Cars.SkateboardAnimState prevState, Cars.SkateboardAnimState currentState) {
    // Because of the else-if, landing straight into Jumping plays only the land sound.
    if (justLanded(prevState, currentState)) {
      landSound.play();
    } else if (currentState == Cars.SkateboardAnimState.Jumping) {
      jumpSound.play();
    }

    switch (currentState) {
      case Cars.SkateboardAnimState.Riding:
        trySetNewContinuousSound((ridingSound).some());
        break;
      case Cars.SkateboardAnimState.Railing:
      case Cars.SkateboardAnimState.Jumping:
        // Uses the first railSounds entry that matches the current rail tag, and falls back to
        // ridingSound when no tag is set or no entry matches.
        trySetNewContinuousSound(railTag.value.flatMap(tryGetRailSound).getOrElse(ridingSound).some());
        break;
      default:
        // Other states do not stop the loop at once; they only start the countdown.
        trySetNewContinuousSound(Option<ContinuousSoundPlayer>.None);
        break;
    }
  }

  bool justLanded(Cars.SkateboardAnimState prevState, Cars.SkateboardAnimState currentState) {
    if (prevState != Cars.SkateboardAnimState.Falling) return false;
    switch (currentState) {
      case Cars.SkateboardAnimState.Riding:
      case Cars.SkateboardAnimState.Railing:
      case Cars.SkateboardAnimState.Jumping:
      case Cars.SkateboardAnimState.KnockedDown:
        return true;
    }
    return false;
  }

  Option<ContinuousSoundPlayer> tryGetRailSound(string tag) =>
    railSounds.collectFirst(tagSound => (tagSound.tag == tag).opt(tagSound.railSound));

  void trySetNewContinuousSound(Option<ContinuousSoundPlayer> newSound) {
    if (newSound.isSome) {
      // A request for a real sound cancels any pending stop.
      disableRailSoundAfterFrames = 0;
      realSetNewContinuousSound(newSound);
    } else {
      // Each request for no sound restarts the countdown.
      disableRailSoundAfterFrames = DISABLE_RAIL_SOUND_AFTER_FRAMES;
    }
  }

  void realSetNewContinuousSound(Option<ContinuousSoundPlayer> newSound) {
    // Picking the same player again still stops it and plays it again.
    foreach (var sound in currentSound) sound.stop();
    foreach (var sound in newSound) sound.play();
    currentSound = newSound;
  }

  public void pauseSounds(bool isPaused) {
    // Only the current loop is paused or resumed; the pending stop countdown is left as it is.
    foreach (var sound in currentSound) {
      if (isPaused) sound.stop();
      else sound.play();
    }
  }
}
