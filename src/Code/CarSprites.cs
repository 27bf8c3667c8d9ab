// The game's car look: where a car's body, wheels and accessories go, its default parts, and spawning chosen parts there.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Assets.Code.Cars.Customizable;
using Assets.Code.Configuration;
using Assets.Code.Init;
using Assets.Code.Models;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.ResourceReference;
using com.beltelor.LORVARELLib.unity_serialization;
using UnityEngine;

namespace Assets.Code {
  /// <summary>
  /// Holds where each kind of part goes on a car and spawns the chosen parts onto those spots; on
  /// each LateUpdate it drives the spawned parts from the car above it.
  /// </summary>
  public class CarSprites : MonoBehaviour, IMB_LateUpdate {
    public enum AnimatorSpeedType { LeftWheelRotation, BodyVelocityX }
    public enum AnimatorClampType { NonClamped, ClampedToZero, Mirrored }

    [Serializable] public class BodyPlacement {
      [SerializeField] Transform _placementSpot;
      [SerializeField] BodyPartBinding _defaultPart;
      [SerializeField] ColorData _defaultColor;
      public Transform placementSpot => _placementSpot;
      public CarPartBindingWithColor<BodyPartBinding> defaultPart => CarPartBindingWithColor.a(_defaultPart, F.opt(_defaultColor));
    }

    // One side's wheels: a wheel part goes to every spot.
    [Serializable] public class WheelPlacements {
      [SerializeField] Transform[] _placementSpots = F.emptyArray<Transform>();
      [SerializeField] WheelPartBinding _defaultPart;
      [SerializeField] ColorData _defaultColor;
      public Transform[] placementSpots => _placementSpots;
      public CarPartBindingWithColor<WheelPartBinding> defaultPart => CarPartBindingWithColor.a(_defaultPart, F.opt(_defaultColor));
    }
    [Serializable] public class UnityOptionWheelPlacements : UnityOption<WheelPlacements> { }

    // Holds at most one accessory of its types.
    [Serializable] public class AccessorySlot {
      [SerializeField] Transform _placementSpot;
      [SerializeField] CarPartType[] _types = F.emptyArray<CarPartType>();
      [SerializeField] AccessoryPartBinding _defaultPart;
      [SerializeField] ColorData _defaultColor;
      public Transform placementSpot => _placementSpot;
      CarPartSlot _slot;
      /// <summary>
      /// Built on the first read and then cached, so changes to _types after that are not seen.
      /// </summary>
      public CarPartSlot slot => _slot ??= new CarPartSlot(_types);
      public Option<CarPartBindingWithColor<AccessoryPartBinding>> defaultPart =>
        F.opt(_defaultPart).map(p => CarPartBindingWithColor.a(p, F.opt(_defaultColor)));
    }

    /// <summary>
    /// The parts chosen for one car: a body, an optional wheel part for each side, and any
    /// accessories.
    /// </summary>
    public sealed record PartsForSingleCar(
      CarPartBindingWithColor<BodyPartBinding> body,
      Option<CarPartBindingWithColor<WheelPartBinding>> rightWheels,
      Option<CarPartBindingWithColor<WheelPartBinding>> leftWheels,
      ImmutableList<CarPartBindingWithColor<AccessoryPartBinding>> accessories
    ) {
      public PartModelsForSingleCar createModels(PartUnlocksForAllCarsCfg cfg) => new PartModelsForSingleCar(
        body.createModel(cfg), rightWheels.map(a => a.createModel(cfg)), leftWheels.map(a => a.createModel(cfg)),
        accessories.Select(a => a.createModel(cfg)).ToImmutableList()
      );

      /// <summary>
      /// Lists every binding once, body first, then wheels, then accessories; the same wheel on
      /// both sides gives one entry. The loaders key their prefabs by these bindings.
      /// </summary>
      internal IEnumerable<CarPartBinding> bindings =>
        new CarPartBinding[] { body.binding }.Concat(rightWheels.Concat(leftWheels).Select(a => a.binding))
          .Concat(accessories.Select(a => a.binding)).Distinct();
    }

    public sealed record PartModelsForSingleCar(
      CarPartModel<BodyPartBinding> body,
      Option<CarPartModel<WheelPartBinding>> rightWheels,
      Option<CarPartModel<WheelPartBinding>> leftWheels,
      ImmutableList<CarPartModel<AccessoryPartBinding>> accessories
    ) {
      /// <summary>
      /// Turns the models back into the bindings and colours they were made from.
      /// </summary>
      public PartsForSingleCar partsForSingleCar() => new PartsForSingleCar(
        body.bindingWithColor, rightWheels.map(a => a.bindingWithColor), leftWheels.map(a => a.bindingWithColor),
        accessories.Select(a => a.bindingWithColor).ToImmutableList()
      );
      // The models these parts are made of.
      public CarPartModels allModels => new CarPartModels(
        rightWheels.Concat(leftWheels).Distinct().ToImmutableList(), accessories, ImmutableList.Create(body)
      );
      /// <summary>
      /// Records are immutable, so each with-method returns a copy in which only the named members
      /// are replaced.
      /// </summary>
      public PartModelsForSingleCar withBody(CarPartModel<BodyPartBinding> body) => this with { body = body };
      public PartModelsForSingleCar withWheels(
        Option<CarPartModel<WheelPartBinding>> rightWheels, Option<CarPartModel<WheelPartBinding>> leftWheels
      ) => this with { rightWheels = rightWheels, leftWheels = leftWheels };
      public PartModelsForSingleCar withAccessories(ImmutableList<CarPartModel<AccessoryPartBinding>> accessories) =>
        this with { accessories = accessories };
    }

    // Puts loaded parts onto a car's sprites.
    public delegate void SpawnCarParts(CarSprites sprites);

    // layer: the layer that the car's objects get, if any; without one the parts start as in a level.
    public sealed record LoaderArgs(PartsForSingleCar parts, Option<UnityLayer> layer, CarMaterialFactory materialFactory);

    public class Loader : ILoader<SpawnCarParts> {
      readonly LoaderArgs args;
      public Loader(LoaderArgs args) { this.args = args; }
      /// <summary>
      /// Loads each binding's prefab in a blocking call, then returns a spawner over them; the keys
      /// are unique because bindings is distinct.
      /// </summary>
      public SpawnCarParts loadSync() =>
        spawner(args, args.parts.bindings.ToImmutableDictionary(b => b, b => b.partLoader.loadSync()));
      public override string ToString() => $"CarSprites.Loader({args})";
    }

    // The first part cancels the loads.
    public static Tpl<IDisposable, Future<SpawnCarParts>> loadCarPartsSpawnerAsync(LoaderArgs args) {
      // ToArray starts each async load once; left lazy, both the Aggregate below and the disposing
      // subscription would call loadASync again.
      var loads = args.parts.bindings.Select(b => F.t(b, b.partLoader.loadASync())).ToArray();
      // Chains the loads onto an already-completed empty dictionary and adds each prefab under its
      // binding, so the result completes only after every load has; with three bindings it ends up
      // holding three entries.
      var prefabs = loads.Aggregate(
        Future.successful(ImmutableDictionary<CarPartBinding, CarPartSprites>.Empty),
        (acc, l) => acc.zip(l._2._2, (d, prefab) => d.SetItem(l._1, prefab))
      );
      // Disposing the first item disposes the handle of every load; the second item yields the
      // spawner once all prefabs have arrived.
      return F.t<IDisposable, Future<SpawnCarParts>>(
        new Subscription(() => { foreach (var l in loads) l._2._1.Dispose(); }),
        prefabs.map(p => spawner(args, p))
      );
    }

    /// <summary>
    /// Captures args and prefabs, so the returned delegate can be run on any CarSprites.
    /// </summary>
    static SpawnCarParts spawner(LoaderArgs args, IDictionary<CarPartBinding, CarPartSprites> prefabs) =>
      sprites => sprites.spawn(args, prefabs);

    [SerializeField] BodyPlacement _bodyPlacement = new BodyPlacement();
    [SerializeField] UnityOptionWheelPlacements _leftWheelPlacements = new UnityOptionWheelPlacements();
    [SerializeField] UnityOptionWheelPlacements _rightWheelPlacements = new UnityOptionWheelPlacements();
    [SerializeField] AccessorySlot[] _accessorySlots = F.emptyArray<AccessorySlot>();
    [SerializeField] Vector2 _uiIconOffset;
    [SerializeField] float _iconScaleFactor = 1;
    /// <summary>
    /// By default a 2 by 2 square centred on the origin.
    /// </summary>
    [SerializeField] Rect _uiDemoCarRect = new Rect(-1, -1, 2, 2);

    public BodyPlacement bodyPlacement => _bodyPlacement;
    public UnityOptionWheelPlacements leftWheelPlacements => _leftWheelPlacements;
    public UnityOptionWheelPlacements rightWheelPlacements => _rightWheelPlacements;
    public Vector2 uiIconOffset => _uiIconOffset;
    public float iconScaleFactor => _iconScaleFactor;
    public Rect uiDemoCarRect => _uiDemoCarRect;

    /// <summary>
    /// Parts placed by the last spawn; the next spawn destroys them first.
    /// </summary>
    readonly List<CarPartSprites> spawned = new List<CarPartSprites>();
    Option<CarPartSprites> body = Option<CarPartSprites>.None;
    Option<BaseCar> car;
    /// <summary>
    /// The number of consecutive LateUpdates in which the car's wheels were in the air.
    /// </summary>
    int airFrames;
    UnityEngine.Coroutine fading;

    /// <summary>
    /// Accessory slots that have no default part add nothing.
    /// </summary>
    public PartsForSingleCar defaultCarParts() => new PartsForSingleCar(
      _bodyPlacement.defaultPart,
      _rightWheelPlacements.value.map(a => a.defaultPart),
      _leftWheelPlacements.value.map(a => a.defaultPart),
      _accessorySlots.SelectMany(a => a.defaultPart).ToImmutableList()
    );

    /// <summary>
    /// Right side first, then left; a side that isn't set adds no placements.
    /// </summary>
    IEnumerable<WheelPlacements> wheelPlacements => _rightWheelPlacements.value.Concat(_leftWheelPlacements.value);

    // The body's slot, the wheels' slots and the accessory slots.
    public CarSlots allSlots => new CarSlots(
      new[] { new CarPartSlot(_bodyPlacement.defaultPart.binding.type) }
        .Concat(wheelPlacements.Select(a => a.defaultPart.binding.type).Distinct().Select(t => new CarPartSlot(t)))
        .Concat(_accessorySlots.Select(a => a.slot))
        .ToImmutableList()
    );

    // Every colour of every default part.
    public CarPartModels allDefaultPartModels(PartUnlocksForAllCarsCfg cfg) {
      // Every colour model of each default part, with duplicates dropped within each list.
      var d = defaultCarParts();
      ImmutableList<CarPartModel<B>> all<B>(IEnumerable<CarPartBindingWithColor<B>> parts) where B : CarPartBinding =>
        parts.SelectMany(p => CarPartModel<B>.createAllColorModels(p.binding, p.colorOpt, cfg)).Distinct().ToImmutableList();
      return new CarPartModels(all(d.rightWheels.Concat(d.leftWheels)), all(d.accessories), all(new[] { d.body }));
    }

    /// <summary>
    /// Returns none until a body part has been spawned.
    /// </summary>
    public Option<A> getBodyComponentOption<A>() where A : Component => body.flatMap(b => b.GetComponentInChildrenOption<A>());

    /// <summary>
    /// The blocking version: loads the prefabs, then spawns them onto this object.
    /// </summary>
    public void spawnCarParts(LoaderArgs args) => new Loader(args).loadSync()(this);

    void spawn(LoaderArgs args, IDictionary<CarPartBinding, CarPartSprites> prefabs) {
      // The check skips parts that Unity has already destroyed.
      foreach (var old in spawned) if (old) Destroy(old.gameObject);
      spawned.Clear();
      var parts = args.parts;
      // Runs parallel to spawned: orders[i] is the draw order of spawned[i]. Because place adds to
      // both lists together, they always stay the same length.
      var orders = new List<uint>();

      Option<CarPartSprites> place(CarPartBinding binding, Option<ColorData> color, Transform spot) {
        var prefab = prefabs.TryGetValue(binding, out var p) ? p : null;
        // A missing prefab or spot is logged and places nothing, leaving spawned and orders
        // unchanged.
        if (!prefab || !spot) {
          Log.d.error($"Can't place {binding} on {spot} (part: {prefab})", this);
          return Option<CarPartSprites>.None;
        }
        var part = Instantiate(prefab, spot, false);
        foreach (var c in color) c.applyTo(part, args.materialFactory);
        spawned.Add(part);
        // Part types that carry no order draw at order 0.
        orders.Add(binding.type is CarPartTypeWithOrder t ? t.partOrderInCar : 0);
        return part.some();
      }
      // ToArray places the wheel on every spot of the side, where a lazy FirstOrDefault would stop
      // after the first one. The result is the transform of the first wheel placed, or none when
      // the side or its wheel isn't set.
      Option<Transform> placeWheels(Option<CarPartBindingWithColor<WheelPartBinding>> wheel, UnityOptionWheelPlacements placements) =>
        wheel.flatMap(w => placements.value.flatMap(pl =>
          pl.placementSpots.Select(s => place(w.binding, w.colorOpt, s)).ToArray().FirstOrDefault(o => o.isSome)
        )).map(a => a.transform);

      body = place(parts.body.binding, parts.body.colorOpt, _bodyPlacement.placementSpot);
      var rightWheel = placeWheels(parts.rightWheels, _rightWheelPlacements);
      var leftWheel = placeWheels(parts.leftWheels, _leftWheelPlacements);
      var openRoof = parts.body.binding.hasOpenRoof;
      foreach (var accessory in parts.accessories) {
        // Takes the first slot whose types include the accessory's type; an accessory with no such
        // slot is logged and skipped.
        var slot = _accessorySlots.FirstOrDefault(s => s.slot.contains(accessory.binding.type));
        if (slot == null) {
          Log.d.error($"{name} has no slot for {accessory.binding}", this);
          continue;
        }
        // Character accessories are scaled by their multiplier only when the body has an open
        // roof.
        foreach (var part in place(accessory.binding, accessory.colorOpt, slot.placementSpot))
        foreach (var character in accessory.binding.asCharacter)
          if (openRoof) part.transform.localScale *= character.scaleMultiplierForOpenCars;
      }

      // Parts of a higher order are drawn over lower ones.
      var order = 0;
      // OrderBy is stable, so parts with equal orders keep spawn order: body, right wheels, left
      // wheels, then accessories. Each part remaps its sorting orders from the running value and
      // returns the next one; a result of 0 or less leaves the running value as it was.
      foreach (var part in spawned.Select((p, i) => F.t(p, orders[i])).OrderBy(a => a._2).Select(a => a._1)) {
        var next = part.remapSortingOrders(F.none<int>(), order);
        if (next > 0) order = next;
      }
      // Looked up once for all parts; it is none when no wheeled car sits above these sprites.
      var wheelCar = F.opt(GetComponentInParent<BaseCarWithWheels>());
      foreach (var part in spawned) {
        // A null initializer array counts as empty, and destroyed entries are skipped.
        foreach (var initializer in part.additionalInitializers ?? F.emptyArray<CarPartInitializer>())
          if (initializer) initializer.init(leftWheel, rightWheel);
        foreach (var c in wheelCar)
        foreach (var slots in c.motoCharacterSlots.value)
        foreach (var moto in part.motoCharacterBinding.value)
          slots.init(slots, moto);
        // Parts are initialised only for level play, which is when no layer was given.
        if (args.layer.isNone) part.init();
      }
      // Runs after the parts exist, so they get the layer as well.
      foreach (var layer in args.layer) gameObject.setLayerRecursively(layer);
    }

    /// <summary>
    /// These three calls forward to every part of the last spawn.
    /// </summary>
    public void initUi() { foreach (var part in spawned) part.initUi(); }
    public void customizationUiInit() { foreach (var part in spawned) part.customizationUiInit(); }
    public void inMenuUpdate() { foreach (var part in spawned) part.inMenuUpdate(); }

    public void applyIconScale() => transform.localScale = Vector3.one * _iconScaleFactor;
    public void applyIconOffsetAndScale() {
      // The offset is scaled along with the icon: an offset of (0.5, 0) at factor 2 puts the
      // sprites at (1, 0).
      transform.localPosition = (Vector3) _uiIconOffset * _iconScaleFactor;
      applyIconScale();
    }

    // Drives the parts' particles and animations from the car that carries these sprites.
    public void LateUpdate() {
      // Searches the parents each frame until a car is found, then keeps that car.
      car = car.isSome ? car : F.opt(GetComponentInParent<BaseCar>());
      foreach (var c in car) {
        // Counts up while a wheeled car's wheels are in the air, and drops to 0 otherwise or for
        // cars without wheels.
        airFrames = c is BaseCarWithWheels w && w.wheelsInAir ? airFrames + 1 : 0;
        foreach (var player in c.maybePlayerCar)
        foreach (var part in spawned)
          if (part) part.lateUpdate(c, player.carAudioPlayer, c.driveModeForSounds, airFrames == 0 ? 0 : airFrames + 2);
      }
    }

    public void fadeOut(float time) => fade(0, time);
    public void fadeIn(float time) => fade(1, time);

    void fade(float to, float time) {
      // Stops any running fade so two fades don't write alpha at once; the new fade starts from
      // the current alpha.
      if (fading != null) StopCoroutine(fading);
      fading = StartCoroutine(fadeTo(to, time));
    }

    IEnumerator fadeTo(float to, float time) {
      // Includes inactive renderers; the starting alpha of each one is captured once, here.
      var renderers = GetComponentsInChildren<SpriteRenderer>(true);
      var from = renderers.Select(r => r.color.a).ToArray();
      void set(float t) {
        for (var i = 0; i < renderers.Length; i++) {
          // Renderers destroyed during the fade are skipped.
          if (!renderers[i]) continue;
          var c = renderers[i].color;
          c.a = Mathf.Lerp(from[i], to, t);
          renderers[i].color = c;
        }
      }
      // Interpolates by the elapsed share of the time, so 0.25 s into a 0.5 s fade the alpha is
      // halfway. With a time of 0 or less the loop is skipped.
      for (var elapsed = 0f; elapsed < time; elapsed += Time.deltaTime) {
        set(elapsed / time);
        yield return null;
      }
      set(1);
      fading = null;
    }
  }
}
