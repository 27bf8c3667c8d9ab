/*
 * Walks a shared integer one unit per step toward a target over about timerDuration seconds when
 * update is called each frame, firing ping before each step and done on every call once the target
 * is met.
 */
using System;
using com.beltelor.LORVARELLib.Data;

namespace Assets.Code.Currency
{
    public class TimerData
    {
        readonly Ref<int> currentValue;
        readonly int target;
        readonly float rate;
        float delta;

        public event Action ping;
        public event Action done;

        public TimerData(Ref<int> currentValue, int target, float timerDuration = 2f)
        {
            this.currentValue = currentValue;
            this.target = target;
            delta = 0f;
            // Seconds per step: a 2-second duration from 0 to 100 gives 0.02.
            rate = timerDuration / UnityEngine.Mathf.Abs(currentValue.value - target);
        }

        public bool update()
        {
            if (currentValue.value == target)
            {
                done?.Invoke();
                return true;
            }

            delta += UnityEngine.Time.deltaTime;
            // A long frame can run several steps, and any leftover time carries into the next
            // call.
            while (delta > rate && currentValue.value != target)
            {
                ping?.Invoke();
                currentValue.value += Math.Sign(target - currentValue.value);

                delta -= rate;
            }

            return false;
        }
    }
}
