/*
 * Adds cannon tilting to the tank play screen on top of the base play UI. Init finds the tank
 * cannon on the player car, places a two-button tilt control in the UI and keeps its latest output
 * in cannonTilt. The component's FixedUpdate raises an event that Init handles: each physics step
 * adds the tilt to a clamped angle and applies it to the cannon. The handler is detached when the
 * base tracker releases its subscriptions.
 */
using System;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.Components.Controller;
using com.beltelor.LORVARELLib;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Event = InControl.InputControlType;

namespace Assets.Code.Screens.PlayUI {
    public class TankCannonTiltPlayUI : TankPlayUI, IMB_FixedUpdate {
        #region Configuration Properties
        public class Init : TankPlayUI.Init {
            private readonly TankCannonTiltPlayUI backing;
            private readonly float _minRotate;
            private readonly float _maxRotate;
            
            /// <summary>
            /// Latest tilt-control output, used as a multiplier in onFixedUpdate.
            /// </summary>
            private float cannonTilt;
            private readonly Option<TankCannonBinding> cannonBindingOpt;
            /// <summary>
            /// Accumulated cannon angle in degrees; it always stays within _minRotate.._maxRotate.
            /// </summary>
            private float rotatedBy;

            public Init(TankCannonTiltPlayUI backing, StandardPlayUI.StandardPlayUIConstructorParams parameters, 
            CarProjectileBinding projectileBinding) : 
            base(backing, parameters, projectileBinding) {
                this.backing = backing;
                
                // The matching removal is registered with tracker so the handler does not outlive
                // this Init.
                backing.onFixedUpdate += onFixedUpdate;
                tracker.track(new Subscription(() => {
                    if (Log.d.isDebug()) Log.d.debug(string.Format("Unsubscribing from handlers: {0}", this));
                    backing.onFixedUpdate -= onFixedUpdate;
                }));
                
                var car = parameters.car;
                // Empty when the car is not a player car or has no TankCannonBinding child; then
                // nothing is activated and each fixed step does nothing.
                cannonBindingOpt = car.maybePlayerCar.flatMap(
                    pCar => pCar.sprites.GetComponentInChildrenOption<TankCannonBinding>()
                );

                // The serialized limits are defaults; a found binding overrides them.
                _minRotate = backing.minRotateBy;
                _maxRotate = backing.maxRotateBy;
                
                foreach (var cannonBinding in cannonBindingOpt) {
                    cannonBinding.cannonTargetGraphics.SetActive(true);
                    
                    _minRotate = cannonBinding.minRotateBy;
                    _maxRotate = cannonBinding.maxRotateBy;
                }

                var cannonTiltModule = UnityEngine.Object.Instantiate(backing.tiltCannon, uiPositionTransform);
                // Left and left trigger drive one side, right and right trigger the other, gated
                // by tiltActive.
                var tiltModuleInit = new DualButtonModule.Init(
                    cannonTiltModule, cannonTiltModule, 
                    new[] {InputController.playerActions.left, InputController.playerActions.leftTrigger}, 
                    new[] {InputController.playerActions.right, InputController.playerActions.rightTrigger}, () => tiltActive.value
                );
                tiltModuleInit
                    .outputRx
                    .subscribe(backing.gameObject, a => cannonTilt = a);
                
                ControllerUIHelpers.enableImages(
                    backing.gameObject, parameters.tiltEnabled,
                    cannonTiltModule.controllerTiltImages
                );
                
                // Binds the go button to A.
                go.actions = new [] { InputController.playerActions.a };
            }

            private void onFixedUpdate() {
                foreach (var cannonBinding in cannonBindingOpt) {
                    var rotateBy = backing.cannonTiltSpeed * cannonTilt * Time.fixedDeltaTime;
                    // With speed 90, tilt 1 and step 0.02, each step adds 1.8; at 44 with max 45
                    // the result clamps to 45.
                    rotatedBy = Mathf.Clamp(rotatedBy + rotateBy, _minRotate, _maxRotate);
                    
                    // Replaces the cannon's whole local rotation with a turn around Z only.
                    cannonBinding.cannon.localRotation = Quaternion.Euler(Vector3.forward * rotatedBy);
                }
            }
        }
        
        /// <summary>
        /// Degrees per second at full tilt output.
        /// </summary>
        [SerializeField] private float cannonTiltSpeed;
        
        [SerializeField] private float minRotateBy;
        [SerializeField] private float maxRotateBy;
        
        [SerializeField, NotNull] 
        private DualButtonModule tiltCannon;

        #endregion
        #region Events
        
        private event Action onFixedUpdate;

        /// <summary>
        /// Does nothing until Init has subscribed.
        /// </summary>
        public void FixedUpdate() {
            onFixedUpdate?.Invoke();
        }
        #endregion
    }
}
