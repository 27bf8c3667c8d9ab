/*
 * Drives a car that switches between a normal and a transformed state during play. While
 * untransformed, pressing the action button transforms the car once its cooldown has run out;
 * while transformed, the same button fires seeking projectiles at the closest target. The
 * MonoBehaviour holds the serialized HUD images and tuning values and forwards Unity's Update to
 * an event. Its Init object subscribes to that event to run the timers, polls the button every
 * frame, and reacts to changes of the shared transformed flag by swapping sprites, mass, HUD
 * images and engine audio. Disposing Init unhooks both the update handler and the button polling.
 */
namespace Assets.Code.Screens.PlayUI {
  using System;
  using Assets.Code.Cars.Projectiles;
  using Assets.Code.CarVisuals;
  using Assets.Code.Transformers;
  using JetBrains.Annotations;
  using com.beltelor.LORVARELLib.Components.dispose;
  using com.beltelor.LORVARELLib.Concurrent;
  using com.beltelor.LORVARELLib.Extensions;
  using com.beltelor.LORVARELLib.Functional;
  using com.beltelor.LORVARELLib.Logger;
  using com.beltelor.LORVARELLib.Reactive;
  using com.beltelor.LORVARELLib.unity_serialization;
  using com.beltelor.LORVARELGame.Components.Controller;
  using UnityEngine;
  using UnityEngine.UI;
  using modules.module_sounds;
  using Object = UnityEngine.Object;
  using AudioSettings = Assets.modules.module_sounds.AudioSettings;
  using unity_setting_handles;

  public class TransformersPlayUI : StandardPlayUI, com.beltelor.LORVARELLib.Components.Interfaces.IMB_Update {
    [SerializeField] [NotNull] com.beltelor.LORVARELLib.Components.UIClickForwarder actionButton;
    [SerializeField] [NotNull] Image transformImage;
    [SerializeField] [NotNull] Image shootImage;
    [SerializeField] [NotNull] Image transformationProgressImage;
    [SerializeField] [NotNull] Image targetImage;
    /// <summary>
    /// Seconds a transformation lasts; it also sets the scale of the progress fill.
    /// </summary>
    [SerializeField] float transformationDuration = 10f;
    /// <summary>
    /// Seconds that must pass after a transformation ends before the car can transform again.
    /// </summary>
    [SerializeField] float transformationCooldown = 5f;
    [SerializeField] float shootingCooldown = 1f;
    /// <summary>
    /// Body mass while transformed; the mass read at construction is restored afterwards.
    /// </summary>
    [SerializeField] float transformedMass = 2f;
    /// <summary>
    /// Delay before sprites swap, applied to every change except the first.
    /// </summary>
    [SerializeField] float swapAnimationDelay;
    [SerializeField] SoundInfo transformationSound;
    [SerializeField] AudioClip carAudio;

    event Action onUpdate;
    /// <summary>
    /// Runs the handlers of every Init that has subscribed, once per frame.
    /// </summary>
    public void Update() => onUpdate?.Invoke();

    public class Init : StandardPlayUI.Init, IDisposable {
      public void Dispose() {
        tracker.Dispose();
      }
      /// <summary>
      /// Collects the update unsubscription and each per-frame button poll, so Dispose releases
      /// them together.
      /// </summary>
      readonly com.beltelor.LORVARELLib.dispose.DisposableTracker tracker =
        new com.beltelor.LORVARELLib.dispose.DisposableTracker();

      readonly TransformersPlayUI backing;
      /// <summary>
      /// Set true by the button poll and false by onUpdate when the duration runs out; every change
      /// drives the visual subscription below.
      /// </summary>
      readonly IRxRef<bool> transformed = RxRef.a(false);
      readonly TargetAreaCollider targetAreaCollider;
      readonly Camera camera;
      readonly BaseCar car;

      public Init(TransformersPlayUI backing, StandardPlayUIConstructorParams parameters, Camera camera) : base(backing, parameters) {
        this.backing = backing;
        this.camera = camera;
        car = parameters.car;
        backing.onUpdate += onUpdate;
        tracker.track(new Subscription(() => {
          if (Log.d.isDebug()) Log.d.debug($"Unsubscribing from handlers: {this}");
          backing.onUpdate -= onUpdate;
        }));
        // Uses the module under the player car's sprites if there is one, otherwise the one under
        // the car body.
        TransformingModule transformationModule = car.maybePlayerCar.flatMap(
          car => car.sprites.GetComponentInChildrenOption<TransformingModule>()
        ) | car.body.GetComponentInChildren<TransformingModule>();
        var transformationSprites = car.GetComponentsInChildren<TransformingSprite>();
        targetAreaCollider = new TargetAreaCollider(
          backing.gameObject.asDisposableTracker(), transformationModule.colliderTargetArea,
          Tags.Targetable
        );
        // Starts one button poll per binding found, looking under the player sprites first and
        // then the car's children; with no binding the button neither shoots nor transforms.
        foreach (var binding in car.maybePlayerCar.flatMap(
          car => car.sprites.GetComponentInChildrenOption<CarSeekingProjectileBinding>()
        ) || F.opt(car.GetComponentInChildren<CarSeekingProjectileBinding>())) {
          // The particles are parented to the shot position and stay hidden until the first shot.
          var particles =
            binding.particlesPrefab.clone(null, null, binding.shotPosition.transform);
          particles.transform.position = binding.shotPosition.position;
          particles.gameObject.SetActive(false);
          var actionButton = new PlayUI.PlayUIButton(
            backing,
            new[] { backing.actionButton.gameObject },
            new[] { InputController.playerActions.x, InputController.playerActions.zeroKey },
            null,
            () => actionsActive.value
          );
          tracker.track(ASync.EveryFrame(backing, () => {
            if (actionButton.isDown) {
              // Shooting takes priority. A press while transformed fires only once the shooting
              // cooldown reaches zero, and transforming needs the untransformed state plus a
              // cooldown below zero, so a press during the shooting cooldown does nothing.
              if (transformed.value && currentShootingCooldown <= 0) {
                if (AudioSettings.soundsEnabled.value)
                  foreach (var sound in binding.shootingSound.value) sound.play();
                
                particles.gameObject.SetActive(true);
                particles.time = 0;
                particles.Play();

                var closestTargetO = targetAreaCollider.closestTarget(car.body.transform.position);
                
                // With no target, the projectile flies to the fixed position of
                // nonSeekingDirection; otherwise it seeks the chosen target.
                var destination = closestTargetO.fold(
                  () => transformationModule.nonSeekingDirection.position.right().l<Target>()
                  , t => t.left().r<Vector3>()
                );

                var projectile = Object.Instantiate(
                  binding.projectilePrefab, binding.shotPosition.position, Quaternion.identity
                );

                var projectileInit = new SeekingProjectileMovement.Init(projectile, destination, binding.shotPosition.position);
                // On a hit the movement is disposed, and the projectile is destroyed if it still
                // exists.
                projectileInit.onHit +=
                  () => {
                    projectileInit.Dispose();
                    if (projectile) Destroy(projectile.gameObject);
                  };
                currentShootingCooldown = backing.shootingCooldown;

              }
              else if (currentTransformCoolDown < 0 && !transformed.value) {
                transformed.value = true;
                // Zeroing the shooting cooldown lets the next frame with the button down fire
                // immediately.
                currentShootingCooldown = 0f;
                cooldownToEndTransformation = backing.transformationDuration;
              }
            }

            return true;
          }));
        }

        var multipleCarAnimationsOpt =
          car.maybePlayerCar.flatMap(car => car.sprites.GetComponentInChildrenOption<MultipleCarAnimations>());
        string animName = null;

        foreach (var playerCar in car.maybePlayerCar) 
          playerCar.carAudioPlayer.changeAudioClip(backing.carAudio);

        // Read once here, so any mass change made elsewhere after construction is overwritten when
        // the car transforms back.
        var startingMass = car.body.mass;
        transformed.changesOpt()
          .subscribe(backing.gameObject, isTransformedTpl => {
            // Each emission pairs the previous value (as an option) with the new one; the first
            // emission has no previous value and counts as initial setup.
            var isTransformed = isTransformedTpl._2;
            var initialized = isTransformedTpl._1.isSome;
            var transformationAnimation = transformationModule.transformationAnimation;

            foreach (var transformationSprite in transformationSprites) {
              if (initialized) {
                // Only real changes delay the sprite swap, using realtime; the initial state is
                // applied immediately.
                ASync.WithDelay(
                  backing.swapAnimationDelay,
                  () => setActiveVariant(transformationSprite, isTransformed),
                  transformationSprite,
                  TimeScale.Realtime
                );
              }
              else setActiveVariant(transformationSprite, isTransformed);
            }

            car.body.mass = isTransformed ? backing.transformedMass : startingMass;

            backing.shootImage.gameObject.SetActive(isTransformed);
            backing.transformationProgressImage.gameObject.SetActive(isTransformed);
            backing.transformImage.gameObject.SetActive(!isTransformed);

            foreach (var animations in multipleCarAnimationsOpt)
              animations.isEnabled = isTransformed;

            foreach (var playerCar in car.maybePlayerCar)
              playerCar.carAudioPlayer.changeAudioClip(isTransformed ? null : backing.carAudio);


            void setActiveVariant(TransformingSprite transformationSprite, bool transformed) {
              foreach (var go in transformationSprite.transformedGOs) { go.SetActive(transformed); }

              foreach (var go in transformationSprite.untransformedGOs) { go.SetActive(transformed == false); }
            }

            // Sound and transformation animation play only on real changes, never on initial
            // setup.
            if (initialized) {
              backing.transformationSound.playIfSet();
              transformationAnimation.gameObject.SetActive(true);
              // The animation name is read on the first change and reused after that.
              animName = animName ?? transformationAnimation.AnimationName;
              transformationAnimation.state.SetAnimation(0, animName, false);
            }
          });
      }

      //TRANSFORMABLE CAR 
      float currentTransformCoolDown;
      /// <summary>
      /// All three timers start at zero. The transform cooldown goes below zero after the first
      /// untransformed frame, so transforming is possible almost at once.
      /// </summary>
      float cooldownToEndTransformation;
      float currentShootingCooldown;

      void onUpdate() {
        float deltaTime = Time.deltaTime;
        if (transformed.value) {
          cooldownToEndTransformation -= deltaTime;
          currentShootingCooldown -= deltaTime;
          // Passes the elapsed time. With duration 10 and 6 seconds remaining, elapsed is 4 and
          // the fill is 0.6, so the bar empties as time runs out.
          fillImage(
            backing.transformationProgressImage, backing.transformationDuration,
            backing.transformationDuration - cooldownToEndTransformation
          );
        }
        else currentTransformCoolDown -= deltaTime;
        
        // This timer only drops while transformed, so it ends only an active transformation;
        // resetting it to the duration readies the next one.
        bool transformedStateEnded = cooldownToEndTransformation < 0;
        if (transformedStateEnded) {
          transformed.value = false;
          currentTransformCoolDown = backing.transformationCooldown;
          cooldownToEndTransformation = backing.transformationDuration;
        }
        else fillImage(backing.transformImage, backing.transformationCooldown, currentTransformCoolDown);

        var targetO = targetAreaCollider.closestTarget(car.body.transform.position);
        backing.targetImage.gameObject.SetActive(targetO.isSome && transformed.value);
        if (targetO.isSome && transformed.value) {
          var target = targetO.get;
          // Viewport (0.5, 0.75) in an 800x600 parent gives (400, -150), an offset counted down
          // from the parent's top edge.
          Vector2 vector2 = camera.WorldToViewportPoint(target.transform.position);
          RectTransform rectTransform =
            (RectTransform) backing.targetImage.transform;
          Vector2 parentSize = ((RectTransform) rectTransform.parent).rect.size;
          var x = vector2.x * parentSize.x;
          var y = (vector2.y - 1) * parentSize.y;
          rectTransform.anchoredPosition = new Vector2(x, y);
        }
      }
      
      /// <summary>
      /// Mathf.InverseLerp clamps to 0..1, so a full cooldown gives an empty fill and zero or less
      /// gives a full one.
      /// </summary>
      static void fillImage(Image image, float cooldown, float currentCooldown) => 
        image.fillAmount = Mathf.InverseLerp(cooldown, 0f, currentCooldown);
    }
  }
}
