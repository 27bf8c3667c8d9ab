/*
 * Spawns a batch of clickable coins around configured points and counts how many get collected.
 * Each coin loops along its own rotated copy of a shared DOTween path. Clicking a coin explodes
 * it, plays a sound, and shrinks it away. The counter rises only after that animation finishes.
 * Starting a new batch first cancels the previous batch's click subscriptions and destroys its
 * leftover coins, so only one batch is live at a time.
 */
using System;
using System.Collections.Generic;
using Assets.Code.Utils;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.dispose;
using com.beltelor.LORVARELLib.validations;
using DG.Tweening;
using DG.Tweening.Plugins.Options;
using JetBrains.Annotations;
using UnityEngine;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine.Serialization;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;

namespace Assets.Code.Screens.LevelFinish
{
    public class CoinClicker : MonoBehaviour
    {
        /// <summary>
        /// Holds the click subscriptions of the current batch; cleanUpUnclickedCoins disposes them
        /// before a new batch is spawned.
        /// </summary>
        private readonly DisposableTracker tracker = new DisposableTracker();
        
        [SerializeField, NotNull] CoinToClick coinToClickPrefab;
        [SerializeField] int range = 100;
        [SerializeField, NotNull] Transform coinLayer;
        
        //coin paths are taken from the dotween plugin.
        [SerializeField, NonEmpty] List<Vector3> spawnPoints;
        [SerializeField, NotNull] DOTweenPath path;

        [SerializeField, FormerlySerializedAs("next")] UIClickForwarder _next;
        public UIClickForwarder next => _next;

        /// <summary>
        /// Coins still on screen, which are either uncollected or in their collect animation; a
        /// coin leaves this list only when its shrink finishes or the batch is cleaned up.
        /// </summary>
        readonly List<CoinToClick> coinObjects = new List<CoinToClick>();
        readonly RxRef<int> _coinsClicked = new RxRef<int>(0);
        public IRxVal<int> coinsClicked => _coinsClicked;
        readonly System.Random randomNumberGenerator = new System.Random();
        [SerializeField] Audio coinCollectSound;

        /// <summary>
        /// Resets the counter before cleaning up, so readers of coinsClicked see zero as soon as a
        /// new batch starts.
        /// </summary>
        public void spawnCoinsToClick(int count)
        {
            _coinsClicked.value = 0;
            cleanUpUnclickedCoins();
            
            // Copies the path's waypoints once, and every coin in the batch shares this array.
            var pathVectors = path.wps.ToArray();
            for (var i = 0; i < count; i++)
            {
                // Spawn points are reused in a cycle: with 3 points and 5 coins, the coins use
                // points 0, 1, 2, 0, 1.
                var spawnPoint = spawnPoints[i % spawnPoints.Count];
                var coin = Instantiate(coinToClickPrefab);
                coin.transform.SetParent(coinLayer);
                coin.reset();
                coin.waitToBeClicked();
                // Random.Next excludes its upper bound, so range + 1 gives offsets from -range to
                // range inclusive, for example -100..100 with the default.
                coin.transform.localPosition = new Vector3(
                    spawnPoint.x + randomNumberGenerator.Next(-range, range + 1),
                    spawnPoint.y + randomNumberGenerator.Next(-range, range + 1),
                    0
                );
                // Only the first click is handled. The count increases about 1.1 s after the
                // click: a 1 s delay, then the 0.1 s shrink.
                coin.gameObject.uiClick()
                    .subscribeForOneEvent(
                        tracker,
                        _ =>
                        {
                            coin.explode();
                            AudioPlayer.play(coinCollectSound);
                            ASync.WithDelay(1f, () => coin.transform.DOScale(Vector3.zero, 0.1f).Play().OnComplete(() =>
                            {
                                _coinsClicked.value++;
                                coin.transform.localScale = Vector3.one;
                                coinObjects.Remove(coin);
                                Destroy(coin.gameObject);
                            }), coin);
                        }
                    );

                // Picks a random starting waypoint in [0, Length), so coins on the same path are
                // out of phase.
                addPath(pathVectors, randomNumberGenerator.Next(pathVectors.Length), coin);
                coinObjects.Add(coin);
            }
        }

        /// <summary>
        /// Starts an endless, linear, closed Catmull-Rom loop of 5 s on the coin's inner transform,
        /// using the path rotated by pushVectorBy.
        /// </summary>
        private static void addPath(Vector3[] pathVectors, int pushVectorBy, CoinToClick coin)
        {
            var changingPath = shiftVector(pathVectors, pushVectorBy);
            coin.forMovingLocally.localPosition = pathVectors[0];
            var tween = coin.forMovingLocally.DOLocalPath(changingPath, 5f, PathType.CatmullRom, PathMode.Full3D, 20,
                    default(Color?))
                .SetLoops(-1, LoopType.Restart)
                .SetUpdate(UpdateType.Normal)
                .SetEase(Ease.Linear);
            tween.plugOptions.isClosedPath = true;
            tween.plugOptions.orientType = OrientType.None;
            tween.Play();
        }
        
        /// <summary>
        /// Rotates the array left: [A,B,C,D] with by = 1 becomes [B,C,D,A]. by must be non-negative
        /// for the modulo to yield a valid index.
        /// </summary>
        private static Vector3[] shiftVector(Vector3[] pathToTranslate, int by)
        {
            var newPath = new Vector3[pathToTranslate.Length];
            for (var i = 0; i < pathToTranslate.Length; i++)
            {
                newPath[i] = pathToTranslate[(i + by) % pathToTranslate.Length];
            }

            return newPath;
        }

        /// <summary>
        /// Disposing first stops pending clicks on coins that are about to be destroyed.
        /// </summary>
        private void cleanUpUnclickedCoins()
        {
            tracker.Dispose();
            foreach (var coin in coinObjects)
            {
                Destroy(coin.gameObject);
            }
            coinObjects.Clear();
        }
    }
}
