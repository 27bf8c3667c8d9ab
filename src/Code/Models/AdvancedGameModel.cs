/*
 * Holds a fuel count saved in player preferences, kept at or below a maximum and refilled one unit
 * per configured wait by a coroutine that starts in the constructor and never ends. Readers see
 * currentFuel, which reports maxFuel whenever somethingEverPurchased is true, while spending and
 * refills change only the stored count. A saved last-refill timestamp drives both the coroutine
 * and timeTillRefill.
 */
using System;
using System.Collections;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.dispose;
using com.beltelor.LORVARELLib.Reactive;
using Assets.Code.Configuration;
using UnityEngine;

namespace Assets.Code.Models {
    public class AdvancedGameModel {
        private const string PREFIX = "advanced|";
        public readonly IRxVal<int> currentFuel;
        public readonly int maxFuel;
        public readonly bool freeRefills;
        private readonly IRxRef<DateTime> lastReFill;
        private readonly IRxRef<int> _currentFuel;
        private readonly IRxVal<bool> somethingEverPurchased;
        private readonly Duration fuelWait;

        public bool rewardFuelOnWin {
            get {
                return false;
            }
        }
        private readonly IDisposableTracker tracker = new DisposableTracker();

        public AdvancedGameModel(AdvancedSettings gameConfig, IRxVal<bool> somethingEverPurchased) {
            this.somethingEverPurchased = somethingEverPurchased;

            maxFuel = gameConfig.maxFuel;
            fuelWait = gameConfig.fuelWait;
            freeRefills = gameConfig.freeRefills;
            _currentFuel = PrefVal.player.integer(PREFIX + "fuel", maxFuel, true);

            // Purchasers always see full fuel, whatever the stored value is.
            currentFuel = somethingEverPurchased.zip(_currentFuel, (a, b) => a ? maxFuel : b);


            // Lowers a saved count above the configured maximum to that maximum.
            if (_currentFuel.value > maxFuel) {
                _currentFuel.value = maxFuel;
            }
            lastReFill = PrefVal.player.dateTime(PREFIX + "lastRefill", new DateTime(2000, 1, 1), true);

            ASync.StartCoroutine(tick());

            _currentFuel.changes().subscribe(tracker, t => {
                // We've hit max fuel due to cron or gotFuel()
                if (t._1 == maxFuel && t._2 == (maxFuel - 1)) {
                    lastReFill.value = DateTime.Now;
                }
            });
        }

        IEnumerator tick() {
            while (true) {
                yield return oneSecond;
                while (_currentFuel.value < maxFuel) {
                    // Check when is the next time when we should add
                    var next = fuelWait.seconds - Mathf.CeilToInt((float) (DateTime.Now - lastReFill.value).TotalSeconds);
                    if (next <= 0) {
                        // When we should add a 'refill', do it
                        lastReFill.value = lastReFill.value + new TimeSpan(0, 0, (int) fuelWait.seconds);
                        ++_currentFuel.value;
                    }
                    else break;
                }
            }
            // ReSharper disable once IteratorNeverReturns
        }

        public void useFuel() {
            if (somethingEverPurchased.value) return;
            --_currentFuel.value;
        }

        public void gotFuel() {
            if (_currentFuel.value < maxFuel) {
                ++_currentFuel.value;
            }
        }

        public void fullRefill() {
            _currentFuel.value = maxFuel;
        }

        public TimeSpan timeTillRefill() {
            var fuelTimeSpan = new TimeSpan(0, 0, (int) fuelWait.seconds);
            // Zero or negative when a full wait has already passed since lastReFill.
            return fuelTimeSpan - (DateTime.Now - lastReFill.value);
        }

        /// <summary>
        /// A single cached one-second wait shared by all instances.
        /// </summary>
        private static readonly WaitForSeconds oneSecond = new WaitForSeconds(1);
    }
}
