/*
 * Runs one level of the game. PlayScreen is the scene component, and it re-broadcasts Unity's
 * Update and FixedUpdate as plain events. Init holds the camera, the pause and revive prefabs and
 * the material factory. LevelInit does the work for one level: its constructor finds or assembles
 * the course, spawns the car, builds the play UI, wires triggers, collisions and sounds, hooks its
 * own update methods into PlayScreen's events and publishes itself as the static instance. A fall
 * ends in onDeath and then continueGame or lose, while the finish trigger leads to finish; every
 * ending goes through levelEnded, which completes the finished future. Disposing the tracker
 * undoes every hook, restores shared audio state and loads the empty scene.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Assets.Code.Advanced;
using Assets.Code.Cars.Customizable;
using Assets.Code.GamePlugins;
using Assets.Code.Models;
using static Assets.Code.Models.WorldModel;
using Assets.Code.Screens.Bindings;
using Assets.Code.Screens.enums;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.play;
using Assets.Code.Screens.PlayUI;
using Assets.Code.Utils;
using Assets.modules.camera_chase;
using Assets.modules.code_events;
using Assets.modules.module_sounds;
using DG.Tweening;
using JetBrains.Annotations;
using Code.LevelBlocks;
using Smooth.Pools;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Components.Controller;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Components.DebugConsole;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Data.scenes;
using com.beltelor.LORVARELLib.dispose;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.unity_serialization;
using com.beltelor.LORVARELLib.Utilities;
using Object = UnityEngine.Object;
using CameraOffsetData = Assets.modules.code_events.Events.CameraOffsetData;
using MoveCameraOffsetOverTime = Assets.modules.code_events.Events.MoveCameraOffsetOverTime;
using InControl;
using unity_setting_handles;

namespace Assets.Code.Screens {
  public class PlayScreen : ScreenBehaviour, IMB_Update, IMB_FixedUpdate {
    /// <summary>
    /// Radius of the random offset added to the camera each frame while a collision shake lasts. It
    /// only applies when the world enables camera shake.
    /// </summary>
    [SerializeField] float cameraShakeMagnitude = 0.2f;
    /// <summary>
    /// A shake starts when the body velocity changes by more than this in one fixed step. With the
    /// default 10, going from (12, 0) to (1, 0) is a change of 11, which shakes.
    /// </summary>
    [SerializeField] float cameraShakeThreshold = 10f;
    /// <summary>
    /// Played for a coin only when the level part has no custom coin sound of its own.
    /// </summary>
    [SerializeField] Audio coinAudio;
    
    /// <summary>
    /// Shown only in the editor, where onUpdate writes the driven distance into it.
    /// </summary>
    [SerializeField, NotNull] Text distanceText;
    [SerializeField, NotNull] Transform playUIParent;
    [SerializeField, NotNull] Transform reviveParent;

    #region Events

    /// <summary>
    /// Holds the running LevelInit, or none. The LevelInit constructor sets it after all wiring is
    /// done, and its disposal clears it, so observers of rxInstance see both the start and the end
    /// of each level.
    /// </summary>
    static readonly IRxRef<Option<Init.LevelInit>> _instance = RxRef.a(F.none<Init.LevelInit>());
    public static IRxVal<Option<Init.LevelInit>> rxInstance => _instance;
    public static Option<Init.LevelInit> instance => _instance.value;

    /// <summary>
    /// Derived from rxInstance, so it follows the level's lifetime and becomes none as soon as the
    /// level is disposed.
    /// </summary>
    public static readonly IRxVal<Option<BaseCar>> rxCarInstance = rxInstance.map(psOpt => psOpt.map(ps => ps.car));
    public static Option<BaseCar> carInstance => rxCarInstance.value;

    /// <summary>
    /// Callbacks waiting for the next level. The LevelInit constructor invokes them once and then
    /// clears them.
    /// </summary>
    static event Act<Init.LevelInit> _onPlayScreenInitialized;

    /// <summary>
    /// If a level is already running, the callback is invoked right away and is not stored. The
    /// foreach runs at most once because it iterates an Option. Otherwise the callback waits for
    /// the next constructed level and is dropped after that single call.
    /// </summary>
    public static void onPlayScreenInitialized(Act<Init.LevelInit> callback) {
      foreach (var init in instance) {
        callback(init);
        return;
      }
      _onPlayScreenInitialized += callback;
    }

    #endregion

    /// <summary>
    /// Re-broadcasts Unity's fixed step so that a LevelInit, which is not a component, can
    /// subscribe. The null-conditional call makes the step a no-op while no level is attached.
    /// </summary>
    event Action onFixedUpdate;
    public void FixedUpdate() => onFixedUpdate?.Invoke();

    event Action onUpdate;
    public void Update() => onUpdate?.Invoke();

    /// <summary>
    /// Screen-level setup shared by every level played on this PlayScreen. The pause prefab, the
    /// optional revive popup and the material factory reach each LevelInit through backing.
    /// </summary>
    public class Init : DefaultScreen {
      readonly PlayScreen backing;
      readonly TagPrefab<PausePanelBinding> pausePanelPrefab;
      readonly Option<RevivePopupBinding.Init> revivePopupOpt;
      readonly Camera camera;
      readonly CarMaterialFactory carMaterialFactory;

      public override bool useBackground => false;
      public override bool recordInHistory => false;

      public override bool backButtonEnabled => false;

      public override GameObject gameObject => backing.gameObject;

      public Init(
        Camera camera, PlayScreen backing, TagPrefab<PausePanelBinding> pausePanelPrefab,
        Option<TagPrefab<RevivePopupBinding>> revivePrefab, Future<LORVARELAds> ads, CarMaterialFactory carMaterialFactory
      ) : base(ScreensEnum.Play, null) {
        this.camera = camera;
        this.backing = backing;
        this.pausePanelPrefab = pausePanelPrefab;
        this.carMaterialFactory = carMaterialFactory;
        // The revive popup is cloned once here when a prefab exists, and it stays hidden until
        // onDeath shows it. Without a prefab, revivePopupOpt is none and every death ends the
        // level.
        revivePopupOpt = revivePrefab.map(prefab => {
          var popup = new RevivePopupBinding.Init(prefab.prefab.clone(parent: backing.reviveParent), ads);
          popup.setActive(false);
          return popup;
        });
        // Sorts transparent objects by their distance along the view direction rather than from
        // the camera position, so sprite order does not change as the camera pans.
        camera.transparencySortMode = TransparencySortMode.Orthographic;
      }

      /// <summary>
      /// One play of one level. Its DisposableTracker collects every subscription, reference and
      /// hook made in the constructor, so a single Dispose call tears the level down.
      /// </summary>
      public sealed class LevelInit : ForwardedScreen<Init>, IEphemeralScreen {
        readonly DisposableTracker tracker = new DisposableTracker();
        readonly CameraChaseController chaseController = new CameraChaseController();

        /// <summary>
        /// A zero time-scale multiplier, switched on only while the revive popup is open. For that
        /// reason onUpdate uses unscaled delta time while reviving, so the camera keeps moving.
        /// </summary>
        readonly TimeScaleMultiplier stopTimeRevive = TimeScaleMultiplier.a(0, false);

        #region State

        public override string nameSuffix { get; }
        public override PlayerAction backAction { get; } = InputController.playerActions.back;

        /// <summary>
        /// Lifecycle of the level. PLAYING goes to REVIVING on death, then back to PLAYING on
        /// revive or on to LOST; the finish trigger goes from PLAYING to FINISHED and, after the
        /// delay, to WON. The guards in lose, continueGame and finish rely on these values so that
        /// each ending runs only once.
        /// </summary>
        readonly RxRef<PlayState> _playState = new RxRef<PlayState>(PlayState.PLAYING);
        public IRxVal<PlayState> playState => _playState;

        /// <summary>
        /// Gate the go, tilt and action inputs. They are handed to the play UI and read by
        /// onFixedUpdate, which drops drive and tilt input while the matching flag is false.
        /// </summary>
        readonly IRxRef<bool> _goEnabled = RxRef.a(true);
        readonly IRxRef<bool> _tiltEnabled = RxRef.a(true);
        readonly IRxRef<bool> _actionsEnabled = RxRef.a(true);

        public IRxVal<PlayUI.PlayUI.PauseState> pauseState => playUIInit.pauseState;

        readonly IRxRef<int> _achievementStars = RxRef.a(0);
        public IRxVal<int> achievementStars => _achievementStars;

        public Camera camera => backing.camera;

        public readonly BaseCar car;
        
        /// <summary>
        /// Set by an RC play UI when a race ends, reported in levelEnded and cleared after that.
        /// </summary>
        Option<Models.FinishPlace> finishedPlace = F.none<Models.FinishPlace>();

        /// <summary>
        /// Running camera rotation tween. It is killed before a new one starts and when the screen
        /// is left.
        /// </summary>
        Option<Tweener> currentRotationAnim = Option<Tweener>.None;
        Option<BaseCarWithWheels> baseCarWithWheels = Option<BaseCarWithWheels>.None;

        /// <summary>
        /// Counters exposed through getCollectable; ammo is also handed to some play UIs.
        /// </summary>
        readonly IRxRef<uint> health = RxRef.a(0u);
        readonly IRxRef<uint> ammo = RxRef.a(0u);

        /// <summary>
        /// Returns the shared reactive counter for HEALTH or AMMO. Any other value throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public IRxRef<uint> getCollectable(Collectible collectible) {
          if (collectible == Collectible.HEALTH) return health;
          else if (collectible == Collectible.AMMO) return ammo;
          else return F.throws<IRxRef<uint>>(new ArgumentOutOfRangeException($"Unknown {nameof(Collectible)} value: {collectible}"));
        }

        /// <summary>
        /// Frame count and real time at level start, used only to compute the average frame rate in
        /// levelEnded.
        /// </summary>
        int startFrame;
        float realStartTime;

        /// <summary>
        /// Wait between touching the finish and reporting the win. It is the level's own value when
        /// the level asks for a delay, otherwise half a second.
        /// </summary>
        private float finishDelaySeconds;

        readonly Promise<LevelCompletedData> _finished;
        public readonly Future<LevelCompletedData> finished;

        public void Dispose() => tracker.Dispose();

        readonly UnityRef<Level> level;
        readonly UnityRef<WorldBindingLevelPart> worldLp;
        public readonly PlayUI.PlayUI.Init playUIInit;
        readonly Dictionary<int, SoundInfo> collisionSounds;
        /// <summary>
        /// Coins picked up in this level, reported in levelEnded.
        /// </summary>
        int coins;
        /// <summary>
        /// Fixed steps left during which velocity jumps do not shake the camera. gotForce sets it
        /// to 5, and onFixedUpdate checks it before decrementing, so shakes are ignored for six
        /// steps (values 5 down to 0) and allowed again once the value goes negative.
        /// </summary>
        int pauseShake;
        /// <summary>
        /// Remaining collision-shake time in seconds, counted down in onUpdate.
        /// </summary>
        float shakeSeconds;

        /// <summary>
        /// levelPlayTime is currentTime minus this value. For an AdvancedCar it keeps being reset
        /// until the car starts driving, and currentTime stops advancing once the state leaves
        /// PLAYING, so the result covers driving time only: starting at 3 s and finishing at 45 s
        /// gives 42.
        /// </summary>
        float startedDrivingTime;
        float currentTime;
        public float levelPlayTime => currentTime - startedDrivingTime;
        /// <summary>
        /// Path length in world units, summed each fixed step from body movement. It is shown in
        /// the editor and reported at the end.
        /// </summary>
        float distance;

        Vector2 prevVelocity;
        Vector3 carLastPos;

        /// <summary>
        /// When false, onUpdate still computes the target but leaves the camera where it is.
        /// onDeath turns it back on.
        /// </summary>
        public bool moveCamera = true;
        readonly WorldBinding world;

        Vector3 currentCameraPos;
        Vector3 currentCameraOffset;
        /// <summary>
        /// Target offset and smoothing time that the camera offset eases toward;
        /// MoveCameraOffsetOverTime events replace it.
        /// </summary>
        CameraOffsetData customCameraOffset = new CameraOffsetData(Vector3.zero, 0);
        Vector3 cameraOffsetVelocity;

        /// <summary>
        /// When set, these replace the speed-based zoom and the world's move and zoom smoothing
        /// speeds. onDeath clears all three.
        /// </summary>
        public Option<float> customCameraZoom = F.none<float>();
        public Option<float> customCameraZoomSpeed = F.none<float>();
        public Option<float> customCameraMoveSpeed = F.none<float>();

        // Minimum camera Y.
        const float MIN_CAMERA_Y = 4;

        /// <summary>
        /// Toggled by testing shortcut A. While on, the car accelerates forward regardless of
        /// input.
        /// </summary>
        bool autoMovementOn;

        /// <summary>
        /// Passed by ref to SickCarStateMachine.run on every update, which keeps its state between
        /// frames.
        /// </summary>
        SickCarStateMachine sickCarStateMachine;
        /// <summary>
        /// Finds revive points along the track. It is none when the level has no points or they
        /// fail validation, and then a death always ends the level.
        /// </summary>
        readonly Option<CarPathProgressManager> revivePointsManagerOpt;

        /// <summary>
        /// The car is lost once its y falls this far below the current bottom line: with
        /// bottomLineY at 2, the limit is -18.
        /// </summary>
        const float DEATH_Y = -20;

        /// <summary>
        /// Snapshot of the three control flags, for callers that disable controls for a while and
        /// restore them with the tuple overload.
        /// </summary>
        public Tpl<bool, bool, bool> getActiveControls => F.t(_goEnabled.value, _tiltEnabled.value, _actionsEnabled.value);
        public void setControlsActive(bool go, bool tilt, bool actions) {
          _goEnabled.value = go;
          _tiltEnabled.value = tilt;
          _actionsEnabled.value = actions;
        }

        public void setControlsActive(Tpl<bool, bool, bool> tpl) => setControlsActive(tpl._1, tpl._2, tpl._3);

        /// <summary>
        /// Picks the play UI Init that matches the prefab's runtime type. The checks run in order
        /// and the first match wins, so the specific bindings are tested before StandardPlayUI, and
        /// anything unmatched gets the plain PlayUI.Init.
        /// </summary>
        PlayUI.PlayUI.Init initializePlayUI(PlayUI.PlayUI binding, UnityOptionGraphicStyle graphicStyleOpt, IRxVal<bool> moveGUIUp, LevelId levelId, Option<IRxVal<uint>> healthOpt, PausePanelBinding pausePanel) {
          // Any standard binding gets the world's go-button icon before its type is narrowed
          // further.
          if (binding is StandardPlayUI standardBinding)
            standardBinding.goButtonImage.sprite = world.playIcon;
          
          if (binding is AdvancedPlayUI advancedPlayUI) {
            // An advanced UI requires an AdvancedCar; the cast throws InvalidCastException
            // otherwise.
            var advancedCar = (AdvancedCar) car;

            return new AdvancedPlayUI.Init(advancedPlayUI, this, advancedCar, world.getAchievements(levelId), world.tricksGraphicStyleOpt,
              pausePanel, _goEnabled, _tiltEnabled, _actionsEnabled);
          } else {
            var ctorParams = new StandardPlayUI.StandardPlayUIConstructorParams(
              world, moveGUIUp, healthOpt, car, graphicStyleOpt, pausePanel, _goEnabled, _tiltEnabled, _actionsEnabled
            );

            if (binding is RCPlayUI rc) {
              var init = new RCPlayUI.Init(rc, ctorParams, _playState);
              // The RC UI reports the race place, which is stored so levelEnded can include it.
              tracker.track(init.onRCFinished.subscribe(backing.gameObject, place => finishedPlace = F.some(place)));
              return init;
            }
            else if(binding is TransformersPlayUI transformers) {
              return new TransformersPlayUI.Init(transformers, ctorParams, camera);
            }
            else if (binding is TankPlayUI tank) {
              // Tank UIs need a projectile from the car. When validation fails, the error is
              // logged, no tank Init is built, and control falls through to the remaining type
              // checks.
              var validationResult = tank.validateCar(car, car.maybePlayerCar.map(a => a.sprites));
              if (validationResult.isLeft) Log.d.error(validationResult.__unsafeGetLeft);
              else {
                var projectileBinding = validationResult.__unsafeGetRight;

                if (tank is TankCannonTiltPlayUI tankCannon) return new TankCannonTiltPlayUI.Init(tankCannon, ctorParams, projectileBinding);
                else if (tank is TankPlayUIWithAmmo tankWithAmmo) return new TankPlayUIWithAmmo.Init(tankWithAmmo, ctorParams, ammo, projectileBinding);
                else return new TankPlayUI.Init(tank, ctorParams, projectileBinding);
              }
            }
            
            if (binding is FirefighterPlayUI firefighter) return new FirefighterPlayUI.Init(firefighter, ctorParams);
            else if (binding is TrainsPlayUI trains) return new TrainsPlayUI.Init(trains, ctorParams, (LevelNumber) levelId);
            else if (binding is SkateboardPlayUI skateboard) return new SkateboardPlayUI.Init(skateboard, ctorParams, (BaseCarWithWheels) car, ammo);
            else if (binding is MinecraftPlayUI minecraft) return new MinecraftPlayUI.Init(minecraft, ctorParams, camera);
            else if (binding is StandardPlayUI standard) return new StandardPlayUI.Init(standard, ctorParams);

            return new PlayUI.PlayUI.Init(binding, car, graphicStyleOpt, pausePanel, _actionsEnabled);
          }
        }

        /// <summary>
        /// Extra shake requested from outside. onUpdate counts it down alongside the collision
        /// shake, and it too applies only when the world enables shake.
        /// </summary>
        public float customShakeSeconds;
        public float customShakeMagnitude;

        #endregion

        /// <summary>
        /// Order matters here. The level is found and built before timing starts, the car is
        /// spawned before the UI that reads it, and the update hooks and static instance are set
        /// only after everything they touch exists.
        /// </summary>
        public LevelInit(
          PlayScreen.Init backing, BaseCar carPrefab, Option<BaseCar.CarLevelInitData> carInitData, WorldBinding world, string label, 
          LevelId levelId, IRxVal<bool> moveGUIUp, IObserver<ScreenEvent> eventStream, Option<BlockLevelData> levelLoadData
        ) : base(backing) {
          {
            // @formatter:off
            CameraChaseEvent.onEvent_. subscribe(tracker, evt => setChase(evt.transformToChase, evt.duration, evt.zoom));
            CameraResetChaseEvent.onEvent_.subscribe(tracker, evt => resetChase(evt.duration));
            MoveCameraOffsetOverTime.onEvent_.subscribe(tracker, evt => customCameraOffset = new CameraOffsetData(evt.offset, evt.duration));
            // @formatter:on
          }

          // finished completes from levelEnded, or directly from a debug console finish.
          finished = Future.async(out _finished);
          nameSuffix = label;
          this.world = world;
          backing.backing.distanceText.gameObject.SetActive(Application.isEditor);
          // set Far Clip Plane
          camera.farClipPlane = world.cameraFarClip;

          GameObject levelGo;
          // Prefers the active root object named Level. Otherwise it searches the active scene's
          // root objects, inactive ones too, and throws when none of them has a Level.
          Level level = (levelGo = GameObject.Find("/Level"))
            ? levelGo.GetComponent<Level>()
            : SceneManager.GetActiveScene().findComponentOnRootGameObjects<Level>().rightOrThrow;
          
          // Wrapped and tracked so that disposal of the level also handles these references.
          this.level = UnityRef.a(level);
          tracker.track(this.level);
          worldLp = UnityRef.a(level.worldBindingLp);
          tracker.track(worldLp);
          level.afterInit();
          levelGo = level.gameObject;

          WaterSplash.initWorld(worldLp.reference.splashParticles);

          finishDelaySeconds = level.useFinishDelay ? level.finishDelaySeconds : .5f;

          
          // A hand-made level uses its Start Position object and its own revive points. A block
          // level is stitched together from loaded scenes, and each block's spawn point becomes a
          // revive point.
          var (levelStart, revivePointsOpt) = levelLoadData.fold(
            () => F.t(GameObject.Find("/Level/Start Position").transform, level.getRevivePoints),
            ld => {
              Transform spawnPos = null;
              var prevPos = Vector3.zero;
              var scenePaths = new HashSet<string>();

              var levelParts = new List<LevelBlockBinding>();
              var currentDrivingIdx = 0;
              
              foreach (var blockLevel in ld.levelData) {
                var scenePath = blockLevel.scenePath;
                var scene = SceneManager.GetSceneByPath(scenePath);
                var levelGOs = scene.GetRootGameObjects();
                // Each block scene is expected to hold a single root object. In the editor a
                // mismatch throws; in builds it is only logged and the first LevelBlockBinding
                // among the roots is used.
                if (levelGOs.Length != 1) {
                  var ex = new Exception($"Scene has more than one object [{scenePath}]");
                  if (Application.isEditor) throw ex;
                  else Log.d.error(ex);
                }

                var levelPartO = levelGOs.collectFirst(o => o.GetComponent<LevelBlockBinding>().opt());
                if (!levelPartO.isSome) {
                  var ex = new Exception($"Scene has no {nameof(LevelBlockBinding)} [{scenePath}]");
                  if (Application.isEditor) throw ex;
                  else Log.d.error(ex);
                  // A scene without a binding is skipped entirely in builds, so it adds no part to
                  // the course.
                  continue;
                }

                var levelPart = levelPartO.get;

                // Levels that do not support enemy bikers strip them from every block before it is
                // placed.
                if(!ld.supportsEnemyBikers) levelPart.destroyEnemyBikers();

                // The same scene can appear more than once in the list but is loaded only once.
                // The first use takes the scene's own object and later uses clone it, so each
                // occurrence is a separate piece of track.
                if (scenePaths.Contains(scenePath)) {
                  // Instantiate a duplicate level part.
                  levelPart = levelPart.clone(parent: null);
                }
                else {
                  scenePaths.Add(scenePath);
                }
                
                levelParts.Add(levelPart);

                // Shifts the part so its start point lands on the previous part's end plus the
                // block offset. With the previous end at (50, 2), the part's start at (10, 0) and
                // an offset of (0, 1), the part moves by (40, 3). The first part is measured from
                // the origin.
                levelPart.transform.position += prevPos - levelPart.startPos.position + (Vector3) blockLevel.offset;
                prevPos = levelPart.endPos.position;
                // The car spawns at the first placed part's spawn point.
                if (spawnPos == null) spawnPos = levelPart.spawnPos;
              }

              // The start of every part plus the end of the last one, so three parts give four
              // points for the background terrain.
              var startEndPoints = (
                levelParts.Select(lp => lp.startPos.position).Concat(levelParts.Last().endPos.position)
              ).ToList();

              foreach (var backgrounds in level.GetComponentInChildren<BlockLevelBackgroundTerrains>().opt()) {
                backgrounds.regenerateBackgrounds(startEndPoints, spawnPos.position, true);
              }
              
              // Parts are activated only after all positions and backgrounds are set.
              foreach (var levelPart in levelParts) {
                levelPart.activate();
              }

              // Every frame, finds the part the car is over by stepping the index back or forward
              // while the car's x lies outside that part's start-to-end range, then sets the
              // level's bottom line from that part. The index stays within the list, and before
              // the car exists the spawn x is used.
              tracker.track(ASync.EveryFrame(levelGo, () => {
                var carPosX = car ? car.body.transform.position.x : spawnPos.position.x;
                while (carPosX < levelParts[currentDrivingIdx].startPos.position.x && currentDrivingIdx - 1 >= 0) {
                  currentDrivingIdx--;
                }
                
                while (carPosX > levelParts[currentDrivingIdx].endPos.position.x && currentDrivingIdx + 1 < levelParts.Count) {
                  currentDrivingIdx++;
                }
                
                // bottomLineY drives both the camera floor and the death height in onUpdate.
                level.bottomLineY = levelParts[currentDrivingIdx].startPos.position.y + levelParts[currentDrivingIdx].deathOffset;

                return true;
              }));

              return F.t(spawnPos, F.some(levelParts.Select(a => (Vector2) a.spawnPos.position).ToImmutableArray()));
            }
          );

          // Timing starts after the level is built, so loading is not counted in play time or
          // frame rate.
          realStartTime = Time.realtimeSinceStartup;
          startedDrivingTime = Time.time;
          startFrame = Time.frameCount;

          if (!levelGo || !levelStart) throw new Exception($"Can't initialize level. [scene name={SceneManager.GetActiveScene().name}]" + 
                                                           $"[levelGO={levelGo}][startPos={levelStart}]");

          // An invalid set of points is logged with the level name and yields no manager.
          revivePointsManagerOpt = revivePointsOpt.flatMap(points => {
            var validatedInput = CarPathProgressManager.ValidatedInput.create(points);
            if(validatedInput.isLeft) Log.d.error($"{validatedInput.__unsafeGetLeft} at {nameSuffix}");
            
            return validatedInput.rightValue.map(a => new CarPathProgressManager(a));
          });

          // The car is cloned from the prefab and initialised as the player car with the world's
          // starting health. The audio group and material factory are added only when init data is
          // given.
          car = Object.Instantiate(carPrefab);
          var data = carInitData.map(levelInitData => new BaseCar.CarInitData(levelInitData, worldLp.reference.carAudioGroup, backing.carMaterialFactory));
          car.init(true, world.playerStartingHp, data, (LevelNumber) levelId);

          baseCarWithWheels = F.opt(car as BaseCarWithWheels);

          // Placed at the start at the world's car depth, with carLastPos set so the first
          // distance step is measured from here.
          car.transform.position = levelStart.transform.position.with3(z: world.carZ);
          carLastPos = car.body.transform.position;

          var playUI = world.playUIPrefab.clone(parent: backing.backing.playUIParent);
          playUIInit = initializePlayUI(
            playUI, world.tricksGraphicStyleOpt, moveGUIUp, levelId, healthOpt: car.healthOpt.map(a => a.currentHealth.asVal()), backing.pausePanelPrefab.prefab.clone(parent: playUI.transform)
          );

          {
            // @formatter:off
            playUIInit.home   .onClick.subscribe(backing.gameObject, _ => eventStream.push(ScreenEventHomeClicked.instance));
            playUIInit.restart.onClick.subscribe(backing.gameObject, _ => eventStream.push(ScreenEventRestartClicked.instance));

            // Only play UIs that are disposable are tracked.
            foreach (var disposable in F.opt(playUIInit as IDisposable)) {
              tracker.track(disposable);
            }

            foreach (var advCar in F.opt(car as AdvancedCar)) {
              advCar.initAdvanced(_playState);
            }
            // @formatter:on
          }

          // The start marker is hidden and the camera is placed on it at the initial zoom, so the
          // first frames do not pan in from elsewhere.
          levelStart.gameObject.SetActive(false);
          camera.transform.position = currentCameraPos = levelStart.transform.position.with3(z: world.initialCameraZoom);

          {
            // @formatter:off
            car.finishTrigger.subscribe(backing.gameObject, _ => finish());
            // A coin counts only while it is active, and it is deactivated first, so a second
            // trigger on the same coin is ignored. A custom coin sound on the level part replaces
            // the default one.
            car.carTrigger.subscribe(backing.gameObject, c => {
              var go = c.gameObject;

              if (go.activeSelf && c.CompareTag(Tags.coin)) {
                go.SetActive(false);

                coins += 1;
                var coinSound = worldLp.reference.customCoinSound;
                if(coinSound) coinSound.play();
                else AudioPlayer.play(backing.backing.coinAudio);
              }
              else {
                // Anything else is checked for an achievement star. The star's component is
                // destroyed after counting, so the object no longer counts as a star.
                var astar = go.GetComponent<AchievementStar>();
                if (astar) {
                  _achievementStars.value += 1;
                  Object.Destroy(astar);
                }
              }
            });
            // @formatter:on
          }

          prevVelocity = Vector2.zero;
          // Maps sprite instance ids to hit sounds. Incomplete entries are logged and skipped, and
          // a later entry for the same sprite replaces an earlier one.
          collisionSounds = new Dictionary<int, SoundInfo>();
          // Collect all soundInfos and put them in a dictionary on the right index.
          foreach (var collisionSound in worldLp.reference.hitSoundData) {
            if (collisionSound.sprite == null || collisionSound.sound == null) {
              Log.d.error($"Hit Sound Data element is not set in [{worldLp.reference.name}]");
              continue;
            }

            var spriteInstanceId = collisionSound.sprite.GetInstanceID();
            collisionSounds[spriteInstanceId] = collisionSound.sound;
          }

          {
            // @formatter:off
            car.collisions.subscribe(backing.gameObject, carCollision);
            // Get Drive Sound info
            {
              // One looping player per drive-surface sprite is added to the car body. When the
              // wheels touch a new surface, the previous player stops and the one for that sprite,
              // if any, starts at a volume equal to the car's speed ratio. Each physics step then
              // updates that volume.
              var driveSounds = new Dictionary<int, ContinuousSoundPlayer>();
              Option<ContinuousSoundPlayer> prevSound = F.none<ContinuousSoundPlayer>();
              foreach (var driveSound in worldLp.reference.driveSoundData) {
                if (driveSound.sprite == null || driveSound.sound == null) {
                  Log.d.error($"Drive Sound Data element is not set in [{worldLp.reference.name}]");
                  continue;
                }

                var spriteInstanceId = driveSound.sprite.GetInstanceID();
                var sp = car.body.gameObject.AddComponent<ContinuousSoundPlayer>();
                sp.init(driveSound.sound, false, false);
                driveSounds[spriteInstanceId] = sp;
              }

              foreach (var bcww in baseCarWithWheels) {
                bcww.wheelTouch.subscribe(backing.gameObject, opt => {
                  foreach (var sp in prevSound) sp.stop();
                  prevSound = opt.flatMap(spr => driveSounds.get(spr.GetInstanceID()).tap(sp => sp.playWithVolume(car.getCurrentSpeedRatio())));
                });
              }
              
              car.onFixedUpdate.subscribe(backing.gameObject, _ => {
                if (prevSound.isSome) {
                  prevSound.get.setVolume(car.getCurrentSpeedRatio());
                }
              });
            }
            // @formatter:on
          }

          // Pushes the finish object slightly back in z, keeping its x and y.
          var finishObj = GameObject.Find("Level/Finish");
          if (finishObj != null) {
            finishObj.transform.localPosition = finishObj.transform.localPosition.with3(z: 0.1f);
          }

          // Enable rigidbody interpolation on all scenes
          var rigidbodies = Enumerable.Range(0, SceneManager.sceneCount).Select(SceneManager.GetSceneAt)
                                        .SelectMany(s => s.findObjectsOfTypeAll<Rigidbody2D>());

          foreach (var rigidbody2D in rigidbodies) {
            rigidbody2D.interpolation = RigidbodyInterpolation2D.Interpolate;
          }

          // Each screen dirt effect is bound to the car and tracked for disposal.
          foreach (var screenDirt in worldLp.reference.screenDirtOpt.value) {
            tracker.track(new ScreenDirtData.Init(screenDirt, car));
          }

          // Hooks into the PlayScreen's events. The tracked subscription below undoes these, so a
          // disposed level no longer receives updates.
          backing.backing.onFixedUpdate += onFixedUpdate;
          backing.backing.onUpdate += onUpdate;
          DConsole.instance.onShow += onDConsoleShow;

          _instance.value = F.some(this);
          // Teardown order: unhook updates and the console, destroy the UI, return to the default
          // mixer snapshot, load the empty scene, and finally clear the static instance, which
          // notifies rxInstance observers.
          tracker.track(new Subscription(() => {
            if (Log.d.isDebug()) Log.d.debug($"Unsubscribing from handlers: {this}");
            backing.backing.onFixedUpdate -= onFixedUpdate;
            backing.backing.onUpdate -= onUpdate;
            DConsole.instance.onShow -= onDConsoleShow;
            Object.Destroy(playUI.gameObject);

            foreach (var snapshot in world.defaultAMSnapshot) {
              snapshot.TransitionTo(0);
            }

            SceneManager.LoadScene(GeneratedBuildInfo.emptyScene);
            _instance.value = _instance.value.none;
          }));

          // Extend player audio
          var oldVolumeFromPosition = SoundEffectPlayer.volumeFromPosition;
          // Replaces the global positional volume function for the level's lifetime and restores
          // the previous one on dispose.
          SoundEffectPlayer.volumeFromPosition = soundEffectVolume;
          tracker.track(new Subscription(() => { SoundEffectPlayer.volumeFromPosition = oldVolumeFromPosition; }));

          // Play start sound
          worldLp.reference.startSound.playIfSet();

          // Pending callbacks fire after everything is wired and are then cleared, so they run for
          // this level only.
          if (_onPlayScreenInitialized != null) {
            _onPlayScreenInitialized(this);
            _onPlayScreenInitialized = null;
          }
        }

        /// <summary>
        /// Physics step: feeds input to the car, tracks driving time, drives the car audio, detects
        /// hard impacts for camera shake and adds to the distance.
        /// </summary>
        void onFixedUpdate() {
          var input = playUIInit.carInput;

          // Drive mode is Nothing when go is disabled, forced forward when auto movement is on,
          // and otherwise taken from the UI. Tilt is clamped to -1..1 and is zero when disabled.
          car.updatePhysics(
            _goEnabled.value ? (autoMovementOn ? BaseCar.DriveMode.AccelerateForward : input.driveMode) : BaseCar.DriveMode.Nothing,
            _tiltEnabled.value ? Mathf.Clamp(input.tilt, -1f, 1f) : 0f
          );

          {
            if (car is AdvancedCar advancedCar) {
              if (!advancedCar.startedDriving) {
                startedDrivingTime = Time.time;
              }
            }
          }

          // Freezing currentTime outside PLAYING stops levelPlayTime at the moment of death or
          // finish.
          if (_playState.value == PlayState.PLAYING) currentTime = Time.time;

          // Drive audio stays silent while a wheeled car's wheel positions are locked or while the
          // car's drive mode for sounds is Nothing.
          var sounds = baseCarWithWheels.fold(true, c => !c.wheelPositionsLocked);
          var driveAudioIsPlaying = car.driveModeForSounds != BaseCar.DriveMode.Nothing && sounds;
          if (car.maybePlayerCar.isSome) {
            car.maybePlayerCar.__unsafeGetValue.carAudioPlayer.everyFrame(driveAudioIsPlaying);
          }

          var bodyVelocity = car.body.velocity;
          // A velocity change above the threshold within one step counts as an impact, giving half
          // a second of shake and the shake sound, unless gotForce is suppressing it.
          if (pauseShake < 0 && (prevVelocity - bodyVelocity).magnitude > backing.backing.cameraShakeThreshold) {
            shakeSeconds = .5f;
            worldLp.reference.carShakeSound.playIfSet();
          }

          pauseShake -= 1;
          prevVelocity = bodyVelocity;

          // Distance uses the body's displacement since the last step, so it counts any movement,
          // backward included.
          distance += (carLastPos - car.body.transform.position).magnitude;
          carLastPos = car.body.transform.position;
        }

        /// <summary>
        /// Per-frame camera and death handling. The target is built in this order: speed-based
        /// zoom, car position, floor clamp, world offset, tracker boundaries, then shake. The
        /// camera then eases toward the target, the custom offset is added, and an active chase may
        /// override the result.
        /// </summary>
        void onUpdate() {
          //control camera
          var deltaTime = _playState.value == PlayState.REVIVING ? Time.unscaledDeltaTime : Time.deltaTime;

          // Testing keys: A toggles auto movement, F wins at once and G marks the car lost. F and
          // G skip the rest of the frame.
          if (TestingShortcuts.enabled) {
            if (Input.GetKeyDown(KeyCode.A)) autoMovementOn = !autoMovementOn;

            if (Input.GetKeyDown(KeyCode.F)) {
              finishWithoutDelay(coinMultiplier: F.none<float>(), testModeRestart: false);
              return;
            }

            if (Input.GetKeyDown(KeyCode.G)) {
              car.lost = true;
              return;
            }
          }

          var carPos = car.body.transform.position;

          // Faster driving pulls the camera z away from its initial value: an initial -10, a speed
          // factor of 0.1 and a speed of 20 give -12. The speed is either the x velocity or the
          // full speed, depending on the world's mode, and a custom zoom replaces the result.
          var cameraZoomNeeded = world.initialCameraZoom - world.cameraSpeedZoom *
                                 (world.cameraSpeedZoomMode == WorldBinding.CameraSpeedZoomMode.OnlyX
                                   ? car.body.velocity.x
                                   : car.body.velocity.magnitude);
          foreach (var cameraZoom in customCameraZoom) cameraZoomNeeded = cameraZoom;

          var cameraPosNeeded = new Vector3(carPos.x, carPos.y, cameraZoomNeeded);

          // Keeps the camera at least MIN_CAMERA_Y above the bottom line: with bottomLineY at -3,
          // the target y is never below 1.
          if (cameraPosNeeded.y < (MIN_CAMERA_Y + level.reference.bottomLineY)) cameraPosNeeded.y = MIN_CAMERA_Y + level.reference.bottomLineY;

          cameraPosNeeded += world.cameraOffset;

          // custom tracker boundaries
          foreach (var cameraTrackerBoundaries in level.reference.cameraTracker.value) {
            // When the level has tracker boundaries, x is shifted and y is remapped from the car's
            // height. A NaN or infinite result keeps the earlier y.
            cameraPosNeeded.x += cameraTrackerBoundaries.xOffset;

            var remappedY = MathUtils.remap(carPos.y, cameraTrackerBoundaries.yMin, cameraTrackerBoundaries.yMax, 
                                       cameraTrackerBoundaries.yMin + cameraTrackerBoundaries.yOffset, cameraTrackerBoundaries.yMax - cameraTrackerBoundaries.yOffset);
            if (!float.IsNaN(remappedY) && !float.IsInfinity(remappedY)) {
              cameraPosNeeded.y = remappedY;
            }
          }

          // Both shakes add a random unit-sphere offset scaled by their magnitude, which also
          // jitters z, and both count down with the same delta time.
          if (world.enableCameraShake) {
            if (shakeSeconds > 0) {
              shakeSeconds -= deltaTime;
              cameraPosNeeded += UnityEngine.Random.onUnitSphere * backing.backing.cameraShakeMagnitude;
            }

            if (customShakeSeconds > 0) {
              customShakeSeconds -= deltaTime;
              cameraPosNeeded += UnityEngine.Random.onUnitSphere * customShakeMagnitude;
            }
          }

          var updateCameraPos = moveCamera;

          // In the editor, holding the right mouse button freezes the camera.
          if (Application.isEditor) {
            if (Input.GetMouseButton(1)) updateCameraPos = false;

            backing.backing.distanceText.text = $"{distance:F} m";
          }

          if (updateCameraPos) {
            var smoothCoefficient = world.cameraMoveChangeSpeed;
            foreach (var moveSpeed in customCameraMoveSpeed) smoothCoefficient = moveSpeed;

            var zoomCamCoefficient = world.cameraZoomChangeSpeed;
            foreach (var zoomSpeed in customCameraZoomSpeed) zoomCamCoefficient = zoomSpeed;

            // Lerp with t equal to deltaTime times the speed moves a fraction of the remaining gap
            // each frame: at 60 fps and a speed of 5, about 8 percent. Mathf.Lerp clamps t, so a t
            // of 1 or more snaps to the target. Zoom uses its own speed.
            currentCameraPos = new Vector3(
              Mathf.Lerp(currentCameraPos.x, cameraPosNeeded.x, deltaTime * smoothCoefficient),
              Mathf.Lerp(currentCameraPos.y, cameraPosNeeded.y, deltaTime * smoothCoefficient),
              Mathf.Lerp(currentCameraPos.z, cameraPosNeeded.z, deltaTime * zoomCamCoefficient)
            );

            // The custom offset eases in with SmoothDamp, using the event's duration as smoothing
            // time, separately from the position lerp.
            currentCameraOffset = Vector3.SmoothDamp(currentCameraOffset, customCameraOffset.offset, ref cameraOffsetVelocity,
              customCameraOffset.duration);
            var currentCameraPosWithOffset = currentCameraPos + currentCameraOffset;

            // While a chase is active, the chase controller decides the final position from the
            // camera's current position and the normal target.
            var cameraPoseToApply = chaseController.state == CameraChaseController.ChaseState.NoChasing
              ? currentCameraPosWithOffset
              : chaseController.getCameraPos(camera.transform.position, currentCameraPosWithOffset, deltaTime);

            camera.transform.position = cameraPoseToApply;
          }

          SickCarStateMachine.run(ref sickCarStateMachine, car, world);

          // Check if car hit water
          if (_playState.value == PlayState.PLAYING && 
              (carPos.y < DEATH_Y + level.reference.bottomLineY || car.lost)
          ) {
            // Checked only while PLAYING, so one fall triggers onDeath once; a car marked lost
            // counts as a death too.
            onDeath();
          }
        }

        private const float REVIVE_CAMERA_TWEEN_DURATION = 1f;

        /// <summary>
        /// A revive is offered only when there is a popup, the car allows revival, a revive point
        /// exists and the popup actually shows. Otherwise lose runs at once.
        /// </summary>
        void onDeath() {
          _playState.value = PlayState.REVIVING;

          // Custom camera overrides from the level are dropped, so the revive view uses the
          // world's defaults.
          customCameraMoveSpeed = customCameraZoom = customCameraZoomSpeed = F.none<float>();
          moveCamera = true;

          var revivePopupConstructor = backing.revivePopupOpt.filter(car.canRevive);
          var revivePointOpt = revivePointsManagerOpt.map(a => a.getClosestSegmentEnd(car.body.position));

          revivePopupConstructor.zip(revivePointOpt).flatMap(tpl => {
            var (popupConstructor, revivePoint) = (tpl._1, tpl._2);
            return popupConstructor.showPopup().map(future => F.t(future, revivePoint));
          }).voidFold(lose, tpl => {
            var (revived, revivalPosition) = (tpl._1, tpl._2);
            // While the popup is open, the car body is hidden, the camera flies to the revive
            // point over one second at the initial zoom, and time stops. The player's answer then
            // revives or loses, and time resumes either way.
            car.body.gameObject.SetActive(false);
            setChase((Vector3) revivalPosition, duration: REVIVE_CAMERA_TWEEN_DURATION,
              zoom: world.initialCameraZoom);

            stopTimeRevive.active = true;

            revived.onComplete(revived_ => {
              if (revived_) continueGame(revivalPosition);
              else lose();

              stopTimeRevive.active = false;
            });
          });
        }

        public override void onLeave() {
          // Stops any rotation tween and levels the camera so the next screen does not inherit the
          // tilt.
          foreach (var anim in currentRotationAnim) anim.Kill();

          camera.transform.localRotation = Quaternion.identity;
          base.onLeave();
        }
        
        /// <summary>
        /// Guarded so the level ends only once; a finished or won level cannot also lose.
        /// </summary>
        void lose() {
          if (_playState.value != PlayState.PLAYING && _playState.value != PlayState.REVIVING) return;
          
          _playState.value = PlayState.LOST;
          levelEnded(false, F.none<float>(), false);
        }

        /// <summary>
        /// Ignored unless reviving. The chase is released toward the revive point, and the body is
        /// set upright at that point with the car's state cleared. The body is then re-enabled, and
        /// every IOnCarRevive component, inactive ones included, is notified.
        /// </summary>
        void continueGame(Vector3 pos) {
          if (_playState.value != PlayState.REVIVING) return;
          
          _playState.value = PlayState.PLAYING;

          chaseController.resetChase(.2f, pos.withZ(world.initialCameraZoom));

          //remove rotation
          car.body.transform.rotation = Quaternion.identity;
          //set position
          car.body.transform.position = pos;

          car.resetState();

          // reset gameplay
          car.body.gameObject.SetActive(true);

          // The borrowed list goes back to the pool after use.
          var carRevivesScriptCache = ListPool<Cars.events.IOnCarRevive>.Instance.Borrow();
          car.gameObject.GetComponentsInChildren(true, carRevivesScriptCache);

          foreach (var carRevivesScript in carRevivesScriptCache)
            carRevivesScript.onRevive();
          
          ListPool<Cars.events.IOnCarRevive>.Instance.Release(carRevivesScriptCache);
        }

        /// <summary>
        /// Runs only from PLAYING. It plays the finish sound if the level wants it, gives the UI
        /// the play time, and reports the win after finishDelaySeconds.
        /// </summary>
        void finish() {
          if (_playState.value != PlayState.PLAYING) return;
          
          _playState.value = PlayState.FINISHED;
          if (level.reference.playLevelFinishSound) {
            worldLp.reference.finishSound.playIfSet(SoundInfo.PlayIn.allScenes);
          }

          playUIInit.completedLevel(levelPlayTime);

          // A coin multiplier is reported only when the car has a CargoDeliveryChecker whose cargo
          // is gone; otherwise it is none.
          var cargoDeliveryCheckerOpt = car.GetComponent<CargoDeliveryChecker>().opt();
          cargoDeliveryCheckerOpt = cargoDeliveryCheckerOpt.filter(c => !c.hasCargo);
          var coinMultiplier = cargoDeliveryCheckerOpt.map(c => c.coinMultiplierOnFailure);

          ASync.WithDelay(finishDelaySeconds, () => finishWithoutDelay(coinMultiplier, false), backing.backing);
        }

        /// <summary>
        /// Sets WON without a state guard, which lets the testing shortcut win from any state.
        /// </summary>
        void finishWithoutDelay(Option<float> coinMultiplier, bool testModeRestart) {
          _playState.value = PlayState.WON;
          levelEnded(true, coinMultiplier, testModeRestart);
        }
        
        /// <summary>
        /// Average frame rate is frames over real seconds since level start: 3000 frames in 60 s
        /// gives 50. After the future completes, the finish place and distance are cleared.
        /// </summary>
        void levelEnded(bool won, Option<float> coinMultiplier, bool testModeRestart) {
          var playTimeInRealSeconds = Time.realtimeSinceStartup - realStartTime;
          var framesElapsed = Time.frameCount - startFrame;
          var framesPerSecond = framesElapsed / playTimeInRealSeconds;

          _finished.complete(new LevelCompletedData(won, coins, _achievementStars.value, levelPlayTime, framesPerSecond, 
            (car as AdvancedCar).opt().map(adv => adv.toLevelCompletedData()),
            distance, world.carPhysics.maxSpeed, finishedPlace, coinMultiplier, testModeRestart)
          );
          finishedPlace = F.none<Models.FinishPlace>();
          distance = 0;
        }

        /// <summary>
        /// Called when the car receives a force, so the resulting velocity jump is not taken for an
        /// impact.
        /// </summary>
        public void gotForce() => pauseShake = 5;

        /// <summary>
        /// Sound choice: a SoundOnCarCollision on the other rigidbody's object wins. Failing that,
        /// the sprite of the hit collider's object, then that of the rigidbody's object, is looked
        /// up among the hit sounds. No sprite or no entry means silence.
        /// </summary>
        void carCollision(Collision2D col) {
          // If rigidbody doesn't have SoundOnCarCollision, use sprite instance id to find sound
          SoundInfo soundInfo = null;
          if (col.rigidbody && col.rigidbody.gameObject) {
            var c = col.rigidbody.gameObject.GetComponent<SoundOnCarCollision>();
            if (c) soundInfo = c.sound;
          }

          if (soundInfo == null) {
            Sprite spr = null;

            if (col.collider && col.collider.gameObject) {
              spr = getSpriteForSound(col.collider.gameObject);
            }

            if (!spr) {
              if (col.rigidbody && col.rigidbody.gameObject) {
                spr = getSpriteForSound(col.rigidbody.gameObject);
              }
            }

            if (!spr) return;

            var id = spr.GetInstanceID();
            collisionSounds.TryGetValue(id, out soundInfo);
          }

          // Impact speed is reduced by bounciness, ignored below 2, and mapped to a volume of
          // speed/8 capped at 1: a speed of 6 with bounciness 0.5 gives 4 and a volume of 0.5.
          if (soundInfo != null) {
            var relativeVelocity = col.relativeVelocity.magnitude;
            var bounciness = col.collider.sharedMaterial ? col.collider.sharedMaterial.bounciness : 0f;
            relativeVelocity /= 1 + bounciness;
            if (relativeVelocity < 2) return;

            soundInfo.play(relativeVelocity < 8 ? relativeVelocity / 8 : 1);
          }
        }

        /// <summary>
        /// A SpriteRenderer's sprite takes precedence; a SpriteSoundReference serves objects
        /// without one.
        /// </summary>
        static Sprite getSpriteForSound(GameObject go) {
          var sprRenderer = go.GetComponent<SpriteRenderer>();
          if (sprRenderer && sprRenderer.sprite) return sprRenderer.sprite;
          var spriteSoundRef = go.GetComponent<SpriteSoundReference>();
          return spriteSoundRef ? spriteSoundRef.sprite : null;
        }

        /// <summary>
        /// Full volume when the world is missing or distance attenuation is off. Otherwise volume
        /// follows the level part's distance curve and maximum distance.
        /// </summary>
        float soundEffectVolume(Vector3 position) => !world || !worldLp.reference.useSoundEffectPlayerDistance
          ? 1
          : ContinuousSoundInfo.calculateVolume(position, worldLp.reference.soundDistanceCurve, worldLp.reference.soundMaxDistance);

        /// <summary>
        /// The revive popup gets the back press first; the play UI gets it only if the popup did
        /// not handle it.
        /// </summary>
        public override bool handleBack() {
          return backing.revivePopupOpt.fold(false, a => a.handleBack()) || playUIInit.handleBack();
        }
        
        /// <summary>
        /// The target is either a transform to follow or a fixed point.
        /// </summary>
        void setChase(Either<Transform, Vector3> target, float duration, float zoom) => chaseController.chase(target, duration, zoom);

        /// <summary>
        /// Releasing the chase starts from the camera's current position.
        /// </summary>
        void resetChase(float duration) => chaseController.resetChase(duration, camera.transform.position);

        // Rotates offset
        public void setRotationOffset(Vector3 rotation, float duration, Ease easeType) {
          // The previous rotation tween is killed so two tweens never drive the camera rotation at
          // once.
          foreach (var r in currentRotationAnim) r.Kill();
          currentRotationAnim = camera.transform.DOLocalRotate(rotation, duration).SetEase(easeType).some();
        }

        /// <summary>
        /// Completes the finished future directly with fixed test figures, without touching the
        /// play state.
        /// </summary>
        void testFinishedAct(Option<uint> place) => _finished.complete(new LevelCompletedData(true, 111, _achievementStars.value, levelPlayTime, 100,
          (car as AdvancedCar).opt().map(a => a.toLevelCompletedData()), 10000,  20,
          place.map(p => new Models.FinishPlace(p)), F.none<float>(), false
        ));

        /// <summary>
        /// Registers debug finish actions each time the console opens, with one action per place
        /// from 1 to 5 on RC levels. The subscriptions are tracked, so they go away with the level.
        /// </summary>
        void onDConsoleShow(DConsole dc) {
          var r = dc.registrarFor("PlayScreen");
          ISubscription subscription;
          if (playUIInit is RCPlayUI.Init) {
            var lst = Enumerable.Range(1, 5)
                      .Select(place => r.register($"Finished {place} place", () => testFinishedAct(F.some((uint) place))))
                      .ToImmutableList();
            subscription = new Subscription(() => { foreach (var x in lst) x.unsubscribe(); });
          }
          else subscription = r.register("Finish", () => testFinishedAct(Option<uint>.None));

          tracker.track(subscription);
        }
      }
    }

    /// <summary>
    /// Selects a counter in getCollectable.
    /// </summary>
    public enum Collectible : byte {
      HEALTH = 0,
      AMMO = 1
    }

    /// <summary>
    /// States of LevelInit's lifecycle; FINISHED covers the delay between the finish trigger and
    /// WON.
    /// </summary>
    public enum PlayState : byte {
      PLAYING = 0,
      FINISHED = 1,
      LOST = 2,
      WON = 3,
      REVIVING = 4
    }
  }
}
