/*
 * MonoBehaviours that sit on car part prefabs and drive their visuals. The base class exposes the
 * renderers tinted with primary and secondary colors, the spine fragments, a UI positioning rect
 * and a shadow flag, and can shift every child renderer's sorting order so parts stack.
 * CarPartSprites adds particles, trails, animations and per-screen GameObject toggles. A screen
 * first calls customizationUiInit, init or initUi, then lateUpdate every frame in play or
 * inMenuUpdate in menus. The reference classes let both prefab kinds be loaded as resources.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using AdvancedInspector;
using Assets.Code.CarVisuals;
using Assets.Code.Cars.assets;
using Assets.Code.Utils;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.unity_serialization;
using JetBrains.Annotations;
using Smooth.Dispose;
using Smooth.Pools;
using Assets.Code.Models;

namespace Assets.Code.Cars.Customizable {
  public class CarPartSpritesBase : MonoBehaviour {
    /// <summary>
    /// Moves the lowest child order to baseOrder while keeping the relative gaps, and returns the
    /// next free order. For example, orders 3..7 with baseOrder 10 become 10..14 and the method
    /// returns 10 + 7 - 3 + 1 = 15; with no renderers it returns 0.
    /// </summary>
    public int remapSortingOrders(Option<int> sortingLayerOpt, int baseOrder) {
      var baseOrderIncrement = 0;

      // The list is borrowed from a pool and given back on dispose, so no list is allocated per
      // call.
      using (var renderersDispose = ListPool<Renderer>.Instance.BorrowDisposable()) {
        var renderers = renderersDispose.value;
        // Passing true includes inactive children, so hidden renderers are remapped as well.
        GetComponentsInChildren(true, renderers);
        if (renderers.Any()) {
          var minOrder = renderers.Min(a => a.sortingOrder);
          var maxOrder = renderers.Max(a => a.sortingOrder);
          baseOrderIncrement = (baseOrder + maxOrder) - minOrder + 1;

          foreach (var renderer in renderers) {
            renderer.sortingOrder = (baseOrder + renderer.sortingOrder) - minOrder;
            // Iterating the Option sets the layer only when one was given.
            foreach (var order in sortingLayerOpt) renderer.sortingLayerID = order;
          }
        }
      }

      return baseOrderIncrement;
    }

    public Rect uiPositioningRect => _uiPositioningRect;
    public SpriteRenderer[] primaryColorFragments => _primaryColorFragments;
    public SpriteRenderer[] secondaryColorFragments => _secondaryColorFragments;
    public ColorableFragmentsSpine[] spineFragments => _spineFragments;
    public bool enableUiShadow => _enableUiShadow;

    /// <summary>
    /// The default rect is 2 by 2, centered on the origin.
    /// </summary>
    [SerializeField] Rect _uiPositioningRect = new Rect(-1, -1, 2, 2);

    [SerializeField, NotNull, Tab(EditorTab.Runtime)]
    UnityEngine.SpriteRenderer[] _primaryColorFragments = F.emptyArray<SpriteRenderer>();

    [SerializeField, NotNull, Tab(EditorTab.Runtime)]
    UnityEngine.SpriteRenderer[] _secondaryColorFragments = F.emptyArray<SpriteRenderer>();

    [SerializeField] ColorableFragmentsSpine[] _spineFragments = F.emptyArray<ColorableFragmentsSpine>();
    [SerializeField] bool _enableUiShadow = true;

    /// <summary>
    /// Used only to group fields into inspector tabs.
    /// </summary>
    protected enum EditorTab {
      Runtime,
      Editor
    }
  }

  public class CarPartSprites : CarPartSpritesBase {
    const string PARTICLE_TRAIL_GROUP = "Particles and Trails";
    const string MIGRATION = "Migrate this";

    [SerializeField, NotNull, Tab(EditorTab.Runtime), Tooltip("Particles that will be enabled on next frame"),
     Group(PARTICLE_TRAIL_GROUP)]
    new ParticleSystem[] particleSystems = F.emptyArray<ParticleSystem>();

    [SerializeField, Tab(EditorTab.Runtime)] CarAnimationBase[] carAnimations;
    [SerializeField, Tab(EditorTab.Runtime), Group(PARTICLE_TRAIL_GROUP)] bool emitWhileOnlyMovingForward = false;
    [SerializeField, Tab(EditorTab.Runtime), Group(PARTICLE_TRAIL_GROUP)] bool emissionRateBasedOnSpeed = false;

    bool useEmissionRateBasedOnSpeed => emissionRateBasedOnSpeed;

    /// <summary>
    /// Multiplies body speed into the emission rate in lateUpdate; shown in the inspector only when
    /// emissionRateBasedOnSpeed is on.
    /// </summary>
    [SerializeField, Tab(EditorTab.Runtime), Inspect(nameof(useEmissionRateBasedOnSpeed)), Group(PARTICLE_TRAIL_GROUP)]
    float emissionRateModifier = 1f;

    [SerializeField, NotNull, Group(PARTICLE_TRAIL_GROUP), Tab(EditorTab.Runtime)]
    UITrailData[] _trailDrawerDatas = F.emptyArray<UITrailData>();

    [SerializeField, NotNull, Group(PARTICLE_TRAIL_GROUP), Tab(EditorTab.Runtime)]
    UnityOptionUIParticlesdData _particlesUiOverride;

    [SerializeField, NotNull, Help(HelpType.Warning, "onInitialize is not used anymore, use _goStateOverrides"), Group(MIGRATION)]
    UnityEvent onInitialize = new UnityEvent();

    [SerializeField, NotNull, Help(HelpType.Information, "Used when different gameobject state is needed in UI/PlayScreen.")]
    GameObjectStateHandler[] _goStateOverrides = F.emptyArray<GameObjectStateHandler>();

    [SerializeField, NotNull, Tab(EditorTab.Runtime)]
    UnityOptionMotoCharacterBinding _motoCharacterBinding;

    [SerializeField, Help(HelpType.Information, "Used when additional initialization is needed."), Tab(EditorTab.Runtime)]
    CarPartInitializer[] _additionalInitializers;

    /// <summary>
    /// Each screen's init sets the object active according to that screen's flag.
    /// </summary>
    [Serializable]
    class GameObjectStateHandler {
      [SerializeField, NotNull]
      GameObject _gameObject;
      
      [SerializeField, Help(HelpType.Information, "Enabled in all game UI, except customization screen.")]
      bool _enabledInUI = true;
      [SerializeField] public bool _enabledInCustomization = true;
      [SerializeField] public bool _enabledInPlayscreen = true;

      public void initUI() => _gameObject.SetActive(_enabledInUI);
      public void initCarCustomization() => _gameObject.SetActive(_enabledInCustomization);
      public void initPlayScreen() => _gameObject.SetActive(_enabledInPlayscreen);

      public GameObject gameObject => _gameObject;
      public bool enabledInUI => _enabledInUI;
      public bool enabledInCustomization => _enabledInCustomization;
      public bool enabledInPlayscreen => _enabledInPlayscreen;
    }

    /// <summary>
    /// Applied in inMenuUpdate when _particlesUiOverride holds a value.
    /// </summary>
    [Serializable]
    class UIParticlesData {
      [SerializeField] float _rateOverTimeMultiplier = 5;
      [SerializeField] Vector3 _movement = new Vector3(-5, 0, 0);

      public float rateOverTimeMultiplier => _rateOverTimeMultiplier;
      public Vector3 movement => _movement;
    }

    /// <summary>
    /// A non-generic subclass, so Unity can serialize the option field.
    /// </summary>
    [Serializable]
    class UnityOptionUIParticlesdData : UnityOption<UIParticlesData> { }

    /// <summary>
    /// Pairs a trail drawer with the world speed forced on it in customizationUiInit.
    /// </summary>
    [Serializable]
    class UITrailData {
      [SerializeField] Vector3 _uiTrailWorldSpeed = new Vector3(-30, 0, 0);

      [SerializeField, NotNull]
      LineRendererTrailDrawer _trailDrawer;

      public Vector3 uiTrailWorldSpeed => _uiTrailWorldSpeed;
      public LineRendererTrailDrawer trailDrawer => _trailDrawer;
    }

    /// <summary>
    /// Customization screen setup: particles restart a frame later, trails are switched on with a
    /// forced UI world speed, and the customization object states are applied.
    /// </summary>
    public void customizationUiInit() {
      foreach (var particles in particleSystems) {
        var emission = particles.emission;
        emission.enabled = false;
        particles.gameObject.SetActive(false);
        // EmissionModule is a struct view onto the system, so enabling it through the captured
        // copy inside the deferred callback still changes the system.
        this.NextFrame(() => {
          particles.gameObject.SetActive(true);
          emission.enabled = true;
          particles.Play();
        });
      }
      foreach (var trailDrawerData in _trailDrawerDatas) {
        trailDrawerData.trailDrawer.gameObject.SetActive(true);
        trailDrawerData.trailDrawer.setForcedWorldSpeed(trailDrawerData.uiTrailWorldSpeed);
      }

      foreach (var goStateOverride in _goStateOverrides) goStateOverride.initCarCustomization();
    }

    /// <summary>
    /// Play screen setup: the same deferred particle restart as in customization, but trails are
    /// left untouched.
    /// </summary>
    public void init() {
      foreach (var particles in particleSystems) {
        var emission = particles.emission;
        emission.enabled = false;
        particles.gameObject.SetActive(false);
        this.NextFrame(() => {
          particles.gameObject.SetActive(true);
          emission.enabled = true;
          particles.Play();
        });
      }

      foreach (var goStateOverride in _goStateOverrides) goStateOverride.initPlayScreen();
    }

    /// <summary>
    /// Only toggles objects; particles and trails are left as they are.
    /// </summary>
    public void initUi() {
      foreach (var goStateOverride in _goStateOverrides) goStateOverride.initUI();
    }

    /// <summary>
    /// Per frame, emission can be limited to forward acceleration, and the rate can follow body
    /// speed; for example 8 units per second * 0.5 gives a rate of 4. Animations are then updated.
    /// </summary>
    public void lateUpdate(BaseCar car, CarAudioPlayer carAudio, BaseCar.DriveMode driveMode, int lastWheelCollision) {
      foreach (var particles in particleSystems) {
        var emission = particles.emission;
        if (emitWhileOnlyMovingForward) emission.enabled = driveMode == BaseCar.DriveMode.AccelerateForward;
        if (emissionRateBasedOnSpeed) emission.rateOverTime = new ParticleSystem.MinMaxCurve(car.body.velocity.magnitude * emissionRateModifier);
      }

      foreach (var carAnimation in carAnimations) {
        carAnimation.update(car, carAudio, driveMode, lastWheelCollision);
      }
    }

    /// <summary>
    /// In menus, animations get their menu update; when a UI override is set, each system's rate is
    /// made constant and its live particles are pushed along.
    /// </summary>
    public void inMenuUpdate() {
      foreach (var carAnimation in carAnimations) {
        carAnimation.inMenuUpdate();
      }

      foreach (var particles in particleSystems) {
        var emission = particles.emission;
        foreach (var uiParticleData in _particlesUiOverride.value) {
          // Sized to maxParticles so GetParticles can return every live particle; it is allocated
          // on each call for each system.
          var particleArr = new ParticleSystem.Particle[particles.main.maxParticles];
          var rate = emission.rateOverTime;
          // With multiplier 5 and a rate over distance of 2 at 0.7, the constant rate becomes 10.
          rate.constant = uiParticleData.rateOverTimeMultiplier * emission.rateOverDistance.Evaluate(0.7f);
          rate.mode = ParticleSystemCurveMode.Constant;
          emission.rateOverTime = rate;

          var num = particles.GetParticles(particleArr);
          for (var i = 0; i < num; i++) {
            // The movement is added on every call, so velocity keeps growing for as long as menu
            // updates run.
            particleArr[i].velocity += uiParticleData.movement;
          }
          // Only the first num entries hold live particles, so only those are written back.
          particles.SetParticles(particleArr, num);
        }
      }
    }

    [Serializable]
    public class UnityOptionMotoCharacterBinding : UnityOption<MotoCharacterBinding> { }

    public UnityOptionMotoCharacterBinding motoCharacterBinding => _motoCharacterBinding;

    public CarPartInitializer[] additionalInitializers => _additionalInitializers;
  }

  public class CarPartSpritesReference : com.beltelor.LORVARELLib.ResourceReference.ResourceReference<CarPartSprites> { }

  public class CarPartSpritesUIOverride : CarPartSpritesBase {
  }

  public class CarPartSpritesUIOverrideReference : com.beltelor.LORVARELLib.ResourceReference.ResourceReference<CarPartSpritesUIOverride> { }
}
