using UnityEngine;
using System;
using DG.Tweening;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Pools;
using com.beltelor.LORVARELLib.Reactive;
using Assets.Code.Utils;

namespace Assets.Code.Screens.Coins {
    /// <summary>
    /// Performs an animation on given amount of coins.
    /// Animates by scattering coins all over the place and then letting them move towards given target.
    /// </summary>
    public static class CoinTransferAnimation {
        /// <summary>
        /// Spawn a bunch of new coins.
        /// </summary>
        /// <param name="target">Where the coins will move to.</param>
        /// <returns>
        /// An observable, that fires each time a coin is done animating
        /// and its coin object has been released.
        /// </returns>
        public static Observable<Unit> spawnNewCoins(
            int amount, Duration duration, Option<Audio> audioOpt,
            Transform parent, GameObjectPool<GameObject> pool, Fn<Vector3> target
        ) {
            var animationState = new Subject<Unit>();
            var delay = duration.seconds / 2.5f;
            var scatterTime = 0.5f * duration.seconds / 2.5f;
            var moveToTargetTime = delay;
            for (var i = 0; i < amount; i++) {
                ASync.WithDelay(((float)i) / amount * delay, () => {
                    var newCoin = pool.borrow();
                    newCoin.transform.SetParent(parent, false);
                    newCoin.transform.localPosition = Vector3.zero;

                    var angle = UnityEngine.Random.value * 360;
                    var radius = 150 + UnityEngine.Random.value * 75;
                    var movePos = new Vector3(
                        Mathf.Cos(angle) * radius, Mathf.Sin(angle) * radius
                    );
                    DOTween
                        .Sequence()
                        .Append(
                            newCoin.transform.DOLocalMove(movePos, scatterTime)
                        )
                        .Append(
                            newCoin.transform.DOMove(target(), moveToTargetTime).SetEase(Ease.InQuad)
                        ).OnComplete(() => {
                            if (audioOpt.isSome) audioOpt.get.play();
                            pool.release(newCoin);
                            animationState.push(F.unit);
                        });
                });
            }
            return animationState;
        }
    }
}
