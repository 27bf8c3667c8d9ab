/*
 * Connects the skateboard play screen's controls to a skateboard car. The Init constructor sets up
 * the collectibles bar, the invulnerability button, tilt and jump buttons, the animation state
 * machine, and pausing of sounds. Each subscription is bound to the backing GameObject's lifetime.
 * The MonoBehaviour's Update raises onUpdate, which the Init uses to count down the jump cooldown.
 * While the animation is KnockedDown, the car input is replaced with no drive.
 */
using System;
using Assets.Code.Cars;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELGame.Components.Controller;
using static com.beltelor.LORVARELGame.Components.Controller.InputController;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens.PlayUI {
  public class SkateboardPlayUI : StandardPlayUI {
    [SerializeField, NotNull] UIClickForwarder jumpButton;
    [SerializeField, NotNull] UIClickForwarder invulnerabilityButton;
    [SerializeField, NotNull] DualButtonModule skateboardTilt;
    [SerializeField, NotNull] Assets.modules.legacy_block_bar.BlockBar collectiblesBar;
    
    [SerializeField, NotNull] Image invulnerabilityButtonImage;
    [SerializeField, NotNull] GameObject invulnerabilityContainer;

    [SerializeField] Color inactiveInvulnerabilityColor;
    [SerializeField] Color activeInvulnerabilityColor;
    
    [SerializeField] float jumpForce = 30f;
    [SerializeField] float jumpCooldown = 1.0f;
    [SerializeField] float invulnerabilityDuration = 5f;
    [SerializeField] Vector2 jumpDirection = Vector2.up;
    
    [SerializeField] uint maxCollectibles = 5;
    [SerializeField] CarSpeedParameters invulnerabilityBoostParams; 
    
    /// <summary>
    /// Raised on every frame by Update; only the Init's cooldown ticker is added to it.
    /// </summary>
    event Action onUpdate;

    public void Update() => onUpdate?.Invoke();

    public new class Init : StandardPlayUI.Init {
      /// <summary>
      /// Seconds left before the next jump. It counts down each frame without a lower bound, so it
      /// goes negative, and a jump is allowed once it is at or below zero.
      /// </summary>
      float currentJumpCooldown = 0f;

      readonly SkateboardAnimations.Init animsInit;

      public Init(
        SkateboardPlayUI backing, StandardPlayUIConstructorParams parameters,
        BaseCarWithWheels car, IRxRef<uint> collectiblesCount
      ) : base(backing, parameters) {
        var maybeSkateboardAnimations = 
          car.maybePlayerCar.flatMap(pCar => pCar.sprites.GetComponentInChildrenOption<SkateboardAnimations>());

        var maybeSkateboardCar = F.opt(car as SkateboardCar);
        // Both checks return early, so nothing below is wired: no buttons, animations or cooldown
        // ticking.
        if (maybeSkateboardAnimations.isNone)
        {
          Log.d.error($"Component '{nameof(SkateboardAnimations)}' not found.");
          return;
        }
        if (maybeSkateboardCar.isNone)
        {
          Log.d.error($"Car is not '{nameof(SkateboardCar)}'.");
          return;
        }
        
        var skateboardAnimations = maybeSkateboardAnimations.get;
        var skateboardCar = maybeSkateboardCar.get;
        
        var maxCollectibles = backing.maxCollectibles;
        backing.collectiblesBar.maxActions = maxCollectibles;
        
        backing.invulnerabilityButtonImage.color = backing.inactiveInvulnerabilityColor;

        collectiblesCount.subscribe(backing.gameObject, 
          collectibleCount => {
            // Clamps the count to the bar size. For example, with maxCollectibles 5, a count of 3
            // shows 3 and a count of 7 shows 5. The button colour turns active once the count
            // reaches 5.
            backing.collectiblesBar.activeActions = (float) (collectibleCount < maxCollectibles ? collectibleCount : maxCollectibles);
            backing.invulnerabilityButtonImage.color = collectibleCount >= maxCollectibles ? 
              backing.activeInvulnerabilityColor : 
              backing.inactiveInvulnerabilityColor;
        });

        // Invulnerability: boosted speed for a while, then the initial speed parameters are restored.
        var isInvulnerable = RxRef.a(false);
        // Captures the car's speed parameters before any boost, so the timer below can restore
        // them.
        var initialCarParams = new CarSpeedParameters(skateboardCar);

        // The button responds only while actions are active and at least maxCollectibles have been
        // gathered.
        var invulnerabilityButton = new PlayUIButton(backing
          , new[] {backing.invulnerabilityButton.gameObject}
          , new[] {playerActions.y}
          , null
          , () => actionsActive.value && !(collectiblesCount.value < maxCollectibles)
        );

        actionsActive.subscribe(backing.gameObject, isActive => backing.invulnerabilityContainer.SetActive(isActive));
        invulnerabilityButton.onClick.subscribe(backing.gameObject, _ => {
          // Clicks during an active boost are ignored, so no second timer starts and the boost
          // parameters are never snapshotted as the initial ones.
          if (isInvulnerable.value) return;
          
          // Spending the collectibles resets the bar and dims the button through the count
          // subscription above.
          collectiblesCount.value = 0; 
          isInvulnerable.value = true;
          backing.invulnerabilityBoostParams.apply(skateboardCar);
          // After invulnerabilityDuration seconds, the car's original speed is restored and
          // invulnerability ends. The delay is tied to backing.
          ASync.WithDelay(backing.invulnerabilityDuration, () =>
          {
            initialCarParams.apply(skateboardCar);
            isInvulnerable.value = false;
          }, backing);
        });

        // Every change of the invulnerable flag is passed on to the car.
        isInvulnerable.subscribe(backing.gameObject, skateboardCar.setInvulnerabilityState);
        
        // Animations
        animsInit = new SkateboardAnimations.Init(
          skateboardAnimations,
          go.onDown.map(_ => true).join(
            go.onUp.map(_ => false)
          ).toRxVal(false),
          skateboardCar.isRailing,
          skateboardCar.obstacleHit,
          skateboardCar.carVelocity,
          isInvulnerable
        );
        
        animsInit.animState.subscribe(backing.gameObject, state =>
        {
          // Standing up still counts as down, so the car stays in its knocked-down state until the
          // animation leaves both states.
          var isDownState = state == SkateboardAnimState.KnockedDown ||
                            state == SkateboardAnimState.StandingUp;

          skateboardCar.setKnockedDownState(isDownState);
          
          // Halts the car while it is down. An invulnerable car keeps moving.
          if (isDownState && !isInvulnerable.value) car.body.velocity = Vector2.zero;
        });
        
        // changes delivers (old, new) pairs, so sound control can react to each transition instead
        // of only the current state.
        animsInit.animState.changes().subscribe(backing.gameObject, tpl =>
        {
          var (oldValue, newValue) = tpl;
          
          skateboardCar.soundControl(oldValue, newValue);
        });
        
        // Pausing sounds
        foreach (var level in PlayScreen.instance) 
          level.pauseState.subscribe(backing.gameObject, isPaused => { skateboardCar.pauseSounds(isPaused == PlayUI.PauseState.PAUSED); });
        
        // Tilt buttons
        new DualButtonModule.Init(backing, backing.skateboardTilt,
          new[] { playerActions.left },
          new[] { playerActions.right }, 
          () => tiltActive.value
        ).forSideEffects();

        // Jump button
        var jumpButton = new PlayUIButton(backing
          , new[] {backing.jumpButton.gameObject}
          , new[] {playerActions.x, playerActions.zeroKey}
          , null
          , () => actionsActive.value
        );

        jumpButton.onDown.subscribe(backing.gameObject, _ => {
          // A jump needs three things: the skateboard is not knocked down, the wheels are on the
          // ground, and the cooldown has run out.
          if (animsInit.animState.value == SkateboardAnimState.KnockedDown) return;
          if (car.wheelsInAir) return;
          if (currentJumpCooldown <= 0)
          {
            // The direction is normalized, so jumpForce alone sets the impulse size. With the
            // defaults, this is an upward impulse of 30.
            car.body.AddForce(backing.jumpDirection.normalized * backing.jumpForce, ForceMode2D.Impulse);
            // With a cooldown of 1.0 at 60 frames per second, the next jump becomes possible after
            // about 60 frames.
            currentJumpCooldown = backing.jumpCooldown;
          }
        });

        // Starts the cooldown ticking; this happens only when the setup above completed.
        backing.onUpdate += onUpdate;
      }

      void onUpdate()
      {
        currentJumpCooldown -= Time.deltaTime;
      }
      
      public override CarInput carInput 
      {
        // Only KnockedDown blocks driving. While StandingUp, the normal input passes through.
        get => animsInit.animState.value == SkateboardAnimState.KnockedDown ? 
          new CarInput(BaseCar.DriveMode.Nothing, 0f) : 
          _carInput;
      } 
    }
  }
}
