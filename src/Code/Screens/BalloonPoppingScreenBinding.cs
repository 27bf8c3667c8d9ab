/*
 * Runs a mini-game in which balloons carrying cars rise from a random point on a horizontal spawn
 * line, and popping a balloon drops its car at that spot. The MonoBehaviour holds the inspector
 * settings, and the nested Init builds the running screen from them. Init wires the back and
 * restart buttons, picks and synchronously loads one car per balloon up front, then starts a
 * coroutine that spawns the balloons one at a time. Each balloon's popped future creates the car,
 * which turns on CarAutoPlay after its first terrain hit and is destroyed when it touches any
 * configured destruction collider.
 */
using System;
using System.Collections;
using Assets.Code.MiniGames;
using Assets.Code.Models;
using Assets.Code.Utils;
using com.beltelor.LORVARELLib.Collection;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using Assets.Code.Cars;
using Assets.modules.code_events.Events;
using System.Collections.Generic;
using System.Collections.Immutable;
using AdvancedInspector;
using Assets.Code.Cars.assets;
using Assets.Code.Cars.Customizable;
using Assets.Code.Screens.enums;
using Assets.Code.Screens.Events;
using com.beltelor.LORVARELLib.Android;
using com.beltelor.LORVARELLib.Components.dispose;
using com.beltelor.LORVARELLib.dispose;
using com.beltelor.LORVARELLib.validations;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.SceneManagement;
// ReSharper disable InconsistentNaming

namespace Assets.Code.Screens {
  public class BalloonPoppingScreenBinding : ScreenBehaviour, IMB_OnDrawGizmosSelected {
    /// <summary>
    /// Screen logic for one loaded scene instance; the MonoBehaviour passed as backing supplies
    /// every setting and is also the coroutine host.
    /// </summary>
    public class Init : DefaultScreen, IScreen, IUsableScreen {
      private readonly BalloonPoppingScreenBinding backing;
      private readonly CarMaterialFactory carMaterialFactory;

      public override Option<IScreenAssociatedScene> associatedScene { get; }
      public override bool useBackground => false;

      private readonly DisposableTracker dt = new DisposableTracker();
      /// <summary>
      /// Filled once in the constructor with one entry per balloon, then read by the spawning
      /// coroutine from the last index down to the first.
      /// </summary>
      private readonly List<BalloonCar> balloonCars = new List<BalloonCar>();

      /// <summary>
      /// Pairs a car binding with the assets loaded for it, so the loading happens before spawning
      /// starts rather than when a balloon pops.
      /// </summary>
      public struct BalloonCar : IEquatable<BalloonCar> {
        public readonly CarBinding binding;
        public readonly CarAssetsSO assets;

        public BalloonCar(CarBinding binding, CarAssetsSO assets) {
          this.binding = binding;
          this.assets = assets;
        }

        public override string ToString() => $"{nameof(BalloonCar)}(" +
                                             $"{nameof(binding)}: {binding}, " +
                                             $"{nameof(assets)}: {assets}" +
                                             $")";

        public override int GetHashCode() {
          unchecked {
            var hashCode = (binding != null ? binding.GetHashCode() : 0);
            // Combines both hashes with the usual multiply-by-397 and XOR pattern; a null field
            // counts as 0, and unchecked lets the product wrap instead of throwing.
            hashCode = (hashCode * 397) ^ (assets != null ? assets.GetHashCode() : 0);
            return hashCode;
          }
        }

        public bool Equals(BalloonCar other) =>
          binding.Equals(other.binding) &&
          assets.Equals(other.assets);

        public override bool Equals(object obj) {
          if (ReferenceEquals(null, obj)) return false;
          return obj is BalloonCar && Equals((BalloonCar) obj);
        }

        public static bool operator ==(BalloonCar left, BalloonCar right) => left.Equals(right);
        public static bool operator !=(BalloonCar left, BalloonCar right) => !left.Equals(right);
      }

      public Init(
        BalloonPoppingScreenBinding backing,
        IObserver<ScreenEvent> eventStream,
        NonEmpty<ImmutableList<CarBinding>> possibleCars,
        RuntimeSceneRefWithComponent<BalloonPoppingScreenBinding> sceneRef,
        LoadingCoverBinding.Init loading,
        CarMaterialFactory carMaterialFactory,
        CarAudioDataSO defaultCarAudioData
      ) : base(ScreensEnum.MiniGameBalloonPopping) {
        this.backing = backing;
        this.carMaterialFactory = carMaterialFactory;
        associatedScene = F.some<IScreenAssociatedScene>(new ScreenAssociatedScene(sceneRef));

        backing.backButton.onClick.subscribe(gameObject, _ => eventStream.push(ScreenEventBackClicked.default_));

        // Restart shows the loading cover, leaves this screen, reloads the scene, and then
        // switches to a new Init built on the fresh binding with the same arguments, hiding the
        // cover only after that switch.
        backing.restartButton.onClick.subscribe(gameObject, _ => {
          loading.startedLoading(false);
          eventStream.push(ScreenEventBackClicked.default_);
          sceneRef.load().onComplete(binding => {
            eventStream.push(new ScreenEventChangeToScreen(new Init(
              binding, eventStream, possibleCars, sceneRef, loading, carMaterialFactory, defaultCarAudioData
            )));
            loading.finishedLoading();
          });
        });

        // The same rng is used to pick the cars and is then handed to the coroutine, which uses it
        // for prefab choice and spawn positions.
        var rng = Rng.now;
        // The balloon count is drawn once from the inspector range, and the car list and the
        // coroutine both rely on that same count.
        var amountOfBalloons = backing.amountOfBalloons.random;
        for (var i = 0; i < amountOfBalloons; i++) {
          var carBinding = possibleCars.random(ref rng);
          // Assets are loaded synchronously here, so constructing the screen waits until every
          // chosen car's assets are ready.
          var balloonCar = new BalloonCar(carBinding, carBinding.assetLoader.strict.loadSync());
          balloonCars.Add(balloonCar);
        }

        // Spawning starts as soon as the screen is constructed and runs on the backing behaviour;
        // disable stops it.
        spawningCoroutine = new UnityCoroutine(
          backing, balloonSpawning(rng, amountOfBalloons, backing.balloonPrefabs, defaultCarAudioData)
        );
      }

      private readonly UnityCoroutine spawningCoroutine;

      private IEnumerator balloonSpawning(Rng rng, uint amountOfBalloons, NonEmpty<ImmutableList<Balloon>> balloonPrefabs, CarAudioDataSO defaultCarAudioData) {
        // One WaitForSeconds is created and reused between spawns.
        var wait = new WaitForSeconds(backing.spawnBalloonEverySeconds);
        while (amountOfBalloons > 0) {
          var balloonPrefab = balloonPrefabs.random(ref rng);
          // The counter doubles as the index: with 3 balloons it reads balloonCars[2], then [1],
          // then [0], so every car is used exactly once.
          spawnBalloon(ref rng, balloonCars[amountOfBalloons.toIntClamped() - 1], balloonPrefab, defaultCarAudioData);
          amountOfBalloons--;
          yield return wait;
        }
        // This fires one full spawn interval after the last balloon appears, because the loop
        // yields its wait before checking the counter again.
        backing.onLastBalloonLaunched.invoke();
        yield return null;
      }

      private void spawnBalloon(
        ref Rng rng, BalloonCar car, Balloon prefab, CarAudioDataSO defaultCarAudioData
      ) {
        var balloon = Instantiate(prefab, backing.balloonParent);
        var newPos = balloon.transform.position;
        // X is random within the spawn line and Y is fixed; with the transform at x = 0 and
        // spawnWidth = 4, x falls between -2 and 2.
        newPos.x = rng.nextFloatInRange(new FRange(backing.spawnXStart, backing.spawnXEnd), ref rng);
        newPos.y = backing.spawnY;
        balloon.transform.position = newPos;
        // The instance is activated explicitly, so the prefab can be stored inactive.
        balloon.gameObject.SetActive(true);
        backing.onBalloonSpawned.invoke();

        balloon.popped.onComplete(
          _ => {
            backing.onBalloonPopped.invoke();
            // The car appears where the balloon is when it pops, not where it spawned.
            createCar(balloon.transform.position, car, defaultCarAudioData);
          }
        );
      }

      private void createCar(Vector3 position, BalloonCar car, CarAudioDataSO defaultCarAudioData) {
        var carGo = Instantiate(backing.carPrefab);
        // The car is set up with no player HP, level 0, default parts, and the car's own audio, or
        // the default audio when it has none.
        carGo.init(true, Option<WorldBinding.PlayerHp>.None, new BaseCar.CarInitData(
          new BaseCar.CarLevelInitData(
            car.binding, car.binding.sprites.defaultCarParts(),
            car.assets.maybeCustomCarAudio.getOrElse(defaultCarAudioData)
          ), color: null, carMaterialFactory: carMaterialFactory
        ).some(), new LevelNumber(0));
        carGo.transform.position = position;
        var autoPlay = carGo.gameObject.AddComponent<CarAutoPlay>();
        autoPlay.car = carGo;

        // Only the first terrain collision counts; it switches autoplay on, and the subscription
        // is tied to the car's GameObject.
        carGo.collisions
          .filter(collision2D => collision2D.gameObject.layer == (int) unity_setting_handles.Layers.Terrain)
          .subscribeForOneEvent(carGo.gameObject.asDisposableTracker(), opt => autoPlay.go = true);

        // The first contact with any destruction collider destroys the car, matched by reference
        // against the inspector array.
        carGo.collisions
          .filter(collision2D =>
             backing.carDestructionColliders.anyGCFree(coll => collision2D.collider == coll))
          .subscribeForOneEvent(
            carGo.gameObject.asDisposableTracker(), _ => Destroy(carGo.gameObject)
          );
      }

      /// <summary>
      /// Stopping the coroutine comes first, so no more balloons spawn once the screen starts
      /// shutting down.
      /// </summary>
      public override void disable() {
        spawningCoroutine.stop();
        dt.Dispose();
        base.disable();
      }

      public override GameObject gameObject => backing.gameObject;
    }

    /// <summary>
    /// Draws the spawn line in red in the editor, using the same derived values that spawnBalloon
    /// uses.
    /// </summary>
    public void OnDrawGizmosSelected() {
      Gizmos.color = Color.red;
      Gizmos.DrawLine(new Vector3(spawnXStart, spawnY), new Vector3(spawnXEnd, spawnY));
    }

    [CreateDerived, NotNull, SerializeField]
    CodeEvent[]
      onBalloonSpawned = CodeEvent.empty;

    [SerializeField, NotNull, CreateDerived]
    private CodeEvent[] onBalloonPopped = CodeEvent.empty;

    [SerializeField, NotNull, CreateDerived]
    private CodeEvent[] onLastBalloonLaunched = CodeEvent.empty;

    [SerializeField] private URange amountOfBalloons;

    [NotNull, SerializeField, NonEmpty]
    private Balloon[] _balloonPrefabs;

    /// <summary>
    /// Builds a new immutable list on every access and relies on the NonEmpty validation of the
    /// serialized array.
    /// </summary>
    private NonEmpty<ImmutableList<Balloon>> balloonPrefabs =>
      _balloonPrefabs.ToImmutableList().toNonEmpty().@get;

    [NotNull, SerializeField] private Transform balloonParent;

    [NotNull, SerializeField, Help(HelpType.Info, "If a car touches any of these colliders, it gets destroyed.")]
    private Collider2D[] carDestructionColliders;

    [Help(HelpType.Info, "Y at which balloons get spawned (transform.position.y + this)")]
    [SerializeField] private float spawnHeight;

    [Help(HelpType.Info, "Width of zone from point (X=transform.position.x, Y=spawn height) in which balloons are randomly spawned")]
    [SerializeField] private float spawnWidth;

    [SerializeField] private float spawnBalloonEverySeconds;

    [NotNull, SerializeField] private UIClickForwarder backButton;
    [NotNull, SerializeField] private UIClickForwarder restartButton;

    [NotNull, SerializeField] private BaseCarWithWheels carPrefab;

    /// <summary>
    /// The spawn line is centred on the transform's x, and spawnHeight is added to its y.
    /// </summary>
    private float spawnXStart => transform.position.x - spawnWidth / 2;
    private float spawnXEnd => transform.position.x + spawnWidth / 2;
    private float spawnY => transform.position.y + spawnHeight;
  }

  [Serializable] public class BalloonPopingGameSceneRef : RuntimeSceneRefWithComponent<BalloonPoppingScreenBinding> { }
}
