/*
 * Turns wheel and head collisions plus the body's rotation into per-frame driving state for a
 * two-wheeled vehicle: whether it is airborne or flipped over, back and front flip counts,
 * wheelies and the surface sprite under the wheels. Collision handlers only record frame counters
 * and the touched sprite. The sealed physics update reads those values, publishes results through
 * reactive fields and then advances the counters. Flip, wheelie and sprite tracking run only for
 * the real player. A nested serializable class parents a rider's body parts to slot transforms on
 * motorcycles.
 */
using System;
using Assets.Code.Cars.Customizable;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.unity_serialization;
using DG.Tweening;
using AdvancedInspector;
using Assets.Code.Cars.Customizable;
using Assets.Code.Utils;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.unity_serialization;
using com.beltelor.LORVARELLib.Reactive;
using System.Linq;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code {
	/// <summary>
	/// Car which has two wheel bodies
	/// </summary>
	[AdvancedInspector(true)]
	public abstract class BaseCarWithWheels : BaseCar {
		private const string MOTORCYCLE = "Motorcycle";

		private readonly Subject<Unit> _headHit = new Subject<Unit>();
		private readonly RxRef<int> _backflips = new RxRef<int>(0);
		private readonly RxRef<int> _frontflips = new RxRef<int>(0);
		/// <summary>
		/// Each flip pushes a pair: true for a backflip, false for a frontflip, with a count of 1.
		/// </summary>
		private readonly Subject<Tpl<bool, int>> _flipPerformed = new Subject<Tpl<bool, int>>();
		private readonly RxRef<WheelieState> _wheelieState = new RxRef<WheelieState>(WheelieState.NONE);

		private BaseCar.WheelieState previousWheelie = WheelieState.NONE;
		/// <summary>
		/// Holds -1 after about 20 frames on the ground, so no flip can be counted from an old
		/// rotation.
		/// </summary>
		private int previousQuadrant = -1;

		/// <summary>
		/// Filled by wheel collisions and published and cleared on the next real-player update, so
		/// an update with no touch publishes none.
		/// </summary>
		private Option<Sprite> wheelTouchSprite = F.none<Sprite>();
		private readonly IRxRef<Option<Sprite>> _wheelTouch = RxRef.a(F.none<Sprite>());

		private bool backflipStarted;
		private bool frontflipStarted;
		private int framesOnGround;
		private int framesSinceWheelLeftCollision;
		private int framesSinceWheelRightCollision;
		private int framesSinceHeadCollision;

		[SerializeField, FormerlySerializedAs("leftWheel"), NotNull]
		private Rigidbody2D _leftWheel;

		[SerializeField, FormerlySerializedAs("rightWheel"), NotNull]
		private Rigidbody2D _rightWheel;

		public Rigidbody2D leftWheel { get { return _leftWheel; } }
		public Rigidbody2D rightWheel { get { return _rightWheel; } }

		[Group(MOTORCYCLE), SerializeField]
		private bool isMotorcycle;
		[Group(MOTORCYCLE)]
		[Inspect(conditionMethod: "isMotorcycleOn")]
		[SerializeField]
		private Rigidbody2D bikerHead;
		[Group(MOTORCYCLE), Inspect(conditionMethod: "isMotorcycleOn"), SerializeField]
		private UnityOptionMotoCharacterSlots _motoCharacterSlots;
		public UnityOptionMotoCharacterSlots motoCharacterSlots {
			get { return _motoCharacterSlots; }
		}

		[Group(MOTORCYCLE)]
		public bool isMotorcycleOn {
			get { return isMotorcycle; }
		}

#region wheel in air
		[SerializeField]
		private float wheelieStart = 0;
		public bool wheelsInAir { get; private set; }
#endregion

	public IObservable<Unit> headHit { get { return _headHit; } }
	public IRxVal<int> backflips { get { return _backflips; } }
	public IRxVal<int> frontflips { get { return _frontflips; } }
	public IObservable<Tpl<bool, int>> flipPerformed { get { return _flipPerformed; } }
	public IRxVal<WheelieState> wheelieState { get { return _wheelieState; } }

	public IRxVal<Option<Sprite>> wheelTouch { get { return _wheelTouch; } }

		protected sealed override void updatePhysicsInner(DriveMode driveMode, float tilt) {
			// lastWheelCollision is zeroed by onWheelCollision and counted up at the end of each
			// real-player update, so the wheels count as airborne from the third update without
			// contact.
			wheelsInAir = lastWheelCollision >= 3;
			updatePhysicsInner(driveMode, tilt, wheelsInAir);

			var rotZ = body.transform.eulerAngles.z;

			// Upright range in degrees: a car at rotZ 250 is flipped over, while a motorcycle at
			// 250 is not, because 250 > 240.
			if (!isMotorcycle) {
				flippedOver = !(rotZ < 90 || rotZ > 270);
			} else {
				flippedOver = !(rotZ < 100 || rotZ > 240);
			}

			if (realPlayer) {
				_wheelTouch.value = wheelTouchSprite;
				wheelTouchSprite = F.none<Sprite>();

				int currQuadrant = 0;
				// Angles from 315 up to 360 fall through every branch and keep quadrant 0, so
				// quadrant 0 covers the band around upright.
				if (rotZ < 45) {
					currQuadrant = 0;
				} else if (rotZ < 135) {
					currQuadrant = 1;
				} else if (rotZ < 225) {
					currQuadrant = 2;
				} else if (rotZ < 315) {
					currQuadrant = 3;
				}

				var crntWheelInAir = wheelsInAir && (currQuadrant != 2 || wheelsInAir);

				if (crntWheelInAir) {
					framesOnGround = 0;
				} else {
					// A head hit in the last two frames adds 4 per update instead of 1, so the
					// limit of 20 is passed after 6 updates instead of 21.
					framesOnGround++;
					if (framesSinceHeadCollision <= 2) {
						framesOnGround += 3;
					}
				}

				if (crntWheelInAir) {
					if (currQuadrant == 1) {
						backflipStarted = true;
					}

					if (currQuadrant == 3) {
						frontflipStarted = true;
					}

					// Backflip trace: rotZ 10 → 90 (quadrant 1 sets backflipStarted) → 180 → 270 →
					// 350 (quadrant 0 after quadrant 3) counts one backflip. Both flags clear on
					// any return to quadrant 0.
					if (currQuadrant == 0) {
						if (previousQuadrant == 3 && backflipStarted) {
							_backflips.value++;
							_flipPerformed.push(F.t(obj: true, _2: 1));
						}
						if (previousQuadrant == 1 && frontflipStarted) {
							_frontflips.value++;
							_flipPerformed.push(F.t(obj: false, _2: 1));
						}

						backflipStarted = false;
						frontflipStarted = false;
					}
				} else {
					if (framesOnGround > 20) {
						previousQuadrant = -1;
						backflipStarted = false;
						frontflipStarted = false;
					}
				}

				// These flags are true when that wheel touched something within the last three
				// frames.
				bool backWheelTouching = framesSinceWheelLeftCollision <= 3;
				bool frontWheelTouching = framesSinceWheelRightCollision <= 3;

				WheelieState crntWheelieState = WheelieState.NONE;
				// Exactly one wheel must be in contact, and the head must not have hit in the last
				// frame. wheelieStart is set only when the previous state was NONE.
				if (backWheelTouching ^ frontWheelTouching && framesSinceHeadCollision > 1) {
					crntWheelieState = backWheelTouching ? WheelieState.BACK : WheelieState.FRONT;
					if (previousWheelie == WheelieState.NONE) {
						wheelieStart = Time.time;
					}
				}
				previousQuadrant = currQuadrant;
				previousWheelie = crntWheelieState;

				// A wheelie that starts at t=10 is reported only once Time.time is past 11.5.
				// Until then the state stays NONE.
				if (crntWheelieState != WheelieState.NONE && Time.time - wheelieStart > 1.5f) {
					_wheelieState.value = crntWheelieState;
				} else {
					_wheelieState.value = WheelieState.NONE;
				}

				// Counters advance only here, so for other cars they stay where the collision
				// handlers last put them.
				framesSinceWheelLeftCollision++;
				framesSinceWheelRightCollision++;
				framesSinceHeadCollision++;
				lastWheelCollision++;
			}
		}

		public override void init(bool realPlayer, Option<WorldBinding.PlayerHp> startingHealth, Option<CarInitData> carInitData, Models.LevelNumber levelNumber) {
			collisionsOf(_leftWheel).subscribe(gameObject, c => { onWheelCollision(c); onLeftWheelCollision(c); });
			collisionsOf(_rightWheel).subscribe(gameObject, c => { onWheelCollision(c); onRightWheelCollision(c); });
			if (bikerHead) collisionsOf(bikerHead).subscribe(gameObject, onHeadCollision);
			base.init(realPlayer, startingHealth, carInitData, levelNumber);
		}

		static IObservable<Collision2D> collisionsOf(Rigidbody2D rb) => rb.gameObject.EnsureComponent<Collision2DObs>().collisionEnterStay;

		public override void resetState() {
			base.resetState();
			resetWheelPosition(leftWheel);
			resetWheelPosition(rightWheel);//To prevent, wheels moved along by orcs(etc) from having a wrong position after reset
		}

		static void resetWheelPosition(Rigidbody2D wheel) {
			// Zeroes the position relative to the parent, putting the wheel back where the
			// hierarchy places it.
			wheel.transform.localPosition = Vector3.zero;
		}

		protected virtual void updatePhysicsInner(DriveMode driveMode, float tilt, bool wheelsInAir) {}

		private void onWheelTouch(Collision2D col) {
			// The surface sprite is taken only from a SpriteRenderer on the collided object.
			// Objects without one, or without a sprite, leave the previous value in place.
			if (!col.gameObject) return;

			var sprRndr = col.gameObject.GetComponent<SpriteRenderer>();
			if (!sprRndr) return;
			if (!sprRndr.sprite) return;

			wheelTouchSprite = sprRndr.sprite.some();
		}

		public void lockWheelPositions(bool locked) {
			_wheelPositionsLocked = locked;
		}

		private void onWheelCollision(Collision2D col) {
			lastWheelCollision = 0;
		}

		private void onHeadCollision(Collision2D col) {
			if (!col.gameObject) return;

			var layer = col.gameObject.layer;
			// Hits on the vehicle's own body, wheel or cage layers are ignored. Any other layer
			// counts as a head hit.
			if (
				layer != (int) unity_setting_handles.Layers.Body
				&& layer != (int) unity_setting_handles.Layers.Wheel
				&& layer != (int) unity_setting_handles.Layers.Biker_Cage
			) {
				framesSinceHeadCollision = 0;
				_headHit.push(F.unit);
			}
		}

		private void onLeftWheelCollision(Collision2D col) {
			onWheelTouch(col);
			framesSinceWheelLeftCollision = 0;
		}

		private void onRightWheelCollision(Collision2D col) {
			onWheelTouch(col);
			framesSinceWheelRightCollision = 0;
		}

		[Serializable]
		public class MotoCharacterSlotsBinding {
			[SerializeField, NotNull]
			private Transform _head;
			[SerializeField, NotNull]
			private Transform _upperLeg;
			[SerializeField, NotNull]
			private Transform _lowerLeg;
			[SerializeField, NotNull]
			private Transform _upperArm;
			[SerializeField, NotNull]
			private Transform _lowerArm;
			[SerializeField, NotNull]
			private Transform _body;

			/// <summary>
			/// Uses the slots passed in rather than this instance's fields. Each body part from
			/// binding is reparented and placed at its slot's origin.
			/// </summary>
			public void init(MotoCharacterSlotsBinding slots, MotoCharacterBinding binding) {
				initSlot(child: binding.head, parent: slots.head);
				initSlot(binding.upperLeg, slots.upperLeg);
				initSlot(binding.lowerLeg, slots.lowerLeg);
				initSlot(binding.upperArm, slots.upperArm);
				initSlot(binding.lowerArm, slots.lowerArm);
				initSlot(binding.body, slots.body);
			}

			private static void initSlot(Transform child, Transform parent) {
				// SetParent keeps the world position, so the next line is needed to snap the part
				// onto the slot.
				child.SetParent(parent);
				child.localPosition = Vector3.zero;
			}

			public Transform head { get { return _head; } }
			public Transform upperLeg { get { return _upperLeg; } }
			public Transform lowerLeg { get { return _lowerLeg; } }
			public Transform upperArm { get { return _upperArm; } }
			public Transform lowerArm { get { return _lowerArm; } }
			public Transform body { get { return _body; } }
		}

		[Serializable]
		public class UnityOptionMotoCharacterSlots : com.beltelor.LORVARELLib.unity_serialization.UnityOption<MotoCharacterSlotsBinding> {}
	}
}
