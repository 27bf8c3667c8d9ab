/*
 * Drives one collectable coin's effects: a spray plays while it waits to be clicked, and on
 * explode the inner transform pulses up to 1.3x and then shrinks to zero, after which the spray
 * stops and the explosion plays. The path motion, the pulse and the outer shrink act on separate
 * transforms.
 */
using com.beltelor.LORVARELLib.Data;
using JetBrains.Annotations;
using UnityEngine;
using com.beltelor.LORVARELLib.Concurrent;
using DG.Tweening;

namespace Assets.Code.Screens.LevelFinish
{
    public class CoinToClick: MonoBehaviour
    {
        [NotNull] public Transform forMovingLocally;
        [SerializeField, NotNull] private Transform forPulse;
        [SerializeField, NotNull] private ParticleSystem explosion;
        [SerializeField, NotNull] private ParticleSystem spray;
        
        /// <summary>
        /// Splits the duration into thirds (grow, hold, shrink); for 300 ms each third is 0.1 s.
        /// </summary>
        private static void pulse(Transform objectTransform, Duration duration)
        {
            var time = duration.seconds / 3;
            var increase =
                objectTransform.DOScale(Vector3.one * 1.3f, time).SetEase(Ease.OutQuad);
            var decrease = objectTransform.DOScale(Vector3.zero, time).SetEase(Ease.OutQuad);
            DOTween.Sequence().Append(increase).AppendInterval(time).Append(decrease).Play();
        }

        public void explode()
        {
            var duration = 300.millis();
            pulse(forPulse, duration);
            
            // Swaps the effects 0.1 s after the pulse ends, 0.4 s after explode.
            ASync.WithDelay(duration.seconds + 0.1f, () =>
            {
                spray.Stop();
                explosion.Play();
            }, this);
        }

        /// <summary>
        /// Restores both scales and stops both particle systems so a new instance starts from a
        /// known state, before waitToBeClicked starts the spray.
        /// </summary>
        public void reset()
        {
            transform.localScale = Vector3.one;
            forPulse.localScale = Vector3.one;
            spray.Stop();
            explosion.Stop();
        }

        public void waitToBeClicked()
        {
            spray.Play();
        }

    }
}
