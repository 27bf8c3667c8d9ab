/*
 * Moves this object toward moveTo each frame: linearly over time seconds when useTime is set,
 * otherwise at a speed changed every frame by deceleration or by speed / acceleration. Arrival
 * means being inside the bounds box or past time, and it invokes afterReached and then the code
 * events. OnEnable records the start point and resets the timer.
 */
using Assets.modules.code_events.Events;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Logger;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace Assets.MiniScripts.MagicForfest {
    /// <summary>
    ///     Object will be move to right position.
    /// </summary>
    public class MoveTowardsAnimation : MonoBehaviour,
	    IMB_Update, IMB_OnEnable {
        [AdvancedInspector.Help(AdvancedInspector.HelpType.Warning,
              "WARNING!!! This script is (a bit) broken and deprecated! DO NOT use it for the new things! " +
              "If you really need its functionality please come to the developers so we can implement it properly!")]
        [SerializeField] Transform moveTo;
        [NotNull, SerializeField, AdvancedInspector.CreateDerived]
        CodeEvent[] codeEvent = CodeEvent.empty;
        [SerializeField] float bounds = 2.0f;
        [SerializeField, AdvancedInspector.Inspect(nameof(DontUseTimeAndDecelarate))]
        float speed = 0.0f;
        [SerializeField, AdvancedInspector.Inspect(nameof(DontUseTimeAndDecelarate)), Range(0.1f, 10000),
         FormerlySerializedAs("accelaration"),
         AdvancedInspector.Help(AdvancedInspector.HelpType.Info,
              "Lower value = faster movement\n" +
              "Higher value = slower movement")]
        float acceleration = 0;
        [SerializeField] bool onlyOnce = true;

		[SerializeField] UnityEvent afterReached;
		[SerializeField] bool useTime = false;
        [SerializeField, AdvancedInspector.Inspect(nameof(DontUseTime))]
        bool useDeceleration = false;
        [SerializeField, AdvancedInspector.Inspect(nameof(Deceleration))]
        float minimumSpeed = 0;
        [SerializeField, AdvancedInspector.Inspect(nameof(Deceleration))]
        float startingSpeed = 0;
        [Range(0.0001f, 100), SerializeField, AdvancedInspector.Inspect(nameof(Deceleration))]
        float deceleration = 0;
        [SerializeField, AdvancedInspector.Inspect(nameof(UseTime))]
        float time = 0;

        /// <summary>
        /// curTime counts seconds in time mode and spd is the current speed in the other modes.
        /// happened halts Update for good, and invoked keeps the events from firing again while the
        /// arrival condition holds.
        /// </summary>
        float curTime, spd;
        bool happened, invoked;
        Vector3 start;

        // INSPECTOR FUNCTIONS
        bool Deceleration() => useDeceleration && !useTime;
        bool DontUseTime() => !useTime;
        bool DontUseTimeAndDecelarate() => !useTime && !useDeceleration;
        bool UseTime() => useTime;
        // INSPECTOR FUNCTIONS

        public void OnEnable() {
            // spd is reset only in deceleration mode; in acceleration mode it keeps growing from
            // whatever value it had in earlier enables.
            if(useDeceleration) spd = startingSpeed;
            start = gameObject.transform.position;
            curTime = 0;
            if(acceleration == 0 && !useTime) Log.d.error($"Acceleration of {gameObject.name} can't be 0");
        }

		public void Update() {
			if (happened) return;

			if (moveTo != null) {
				// In the speed modes curTime never advances, so when time is 0 or above only the
				// bounds test can end the move.
				if (inBounds(bounds) || curTime > time) {
					if (onlyOnce) happened = true;

					if (invoked) return;
					
					afterReached?.Invoke();
					codeEvent.invoke();
					
					invoked = true;
				} else if (useTime) {
					invoked = false;
					curTime += Time.deltaTime;
					gameObject.transform.position = new Vector3(
						delta(moveTo.position.x, start.x) + start.x,
						delta(moveTo.position.y, start.y) + start.y,
						delta(moveTo.position.z, start.z) + start.z
					);
				} else {
					if (acceleration == 0) return;
					invoked = false;
					
					// The increment is added once per Update: speed 10 and acceleration 5 add 2
					// each frame, so after three frames spd is 6 and the step is 6 * deltaTime.
					// Deceleration lowers spd but never below minimumSpeed.
					spd += useDeceleration ? -1 * deceleration : speed / acceleration;
					if(spd <= minimumSpeed) spd = minimumSpeed;
                    
					gameObject.transform.position = Vector3.MoveTowards(
						gameObject.transform.position,
						moveTo.position,
						spd * Time.deltaTime
					);
				}
			}
		}

		/// <summary>
		/// Gives the fraction of the start-to-target distance covered so far: start 0, end 10, time
		/// 2 and curTime 0.5 give 2.5.
		/// </summary>
		float delta(float end, float start) => (end - start) * curTime / time;

		/// <summary>
		/// Axis-aligned box check: with bounds 2 and a target x of 10, x must lie in 8..12, and the
		/// same holds for y and z.
		/// </summary>
		bool inBounds(float bounds)
        => inBoundsPoint(bounds, gameObject.transform.position.x, moveTo.position.x)
        && inBoundsPoint(bounds, gameObject.transform.position.y, moveTo.position.y)
        && inBoundsPoint(bounds, gameObject.transform.position.z, moveTo.position.z);

        bool inBoundsPoint(float bounds, float point, float moveToPoint)
        => point >= moveToPoint - bounds && point <= moveToPoint + bounds;
    }
}
