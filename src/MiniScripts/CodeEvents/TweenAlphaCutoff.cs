  /*
   * Animates the _Cutoff float on a renderer's material between two inspector values over unscaled
   * time. Starting a tween in either direction first stops the one in progress, through the stored
   * coroutine handle, so two tweens never write the value at once.
   */
  using System.Collections;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using UnityEngine;
using Coroutine = UnityEngine.Coroutine;

namespace Assets.MiniScripts.CodeEvents {
    class TweenAlphaCutoff : MonoBehaviour {
        [SerializeField] private Renderer spriteRenderer;
        [SerializeField] private float tweenFrom;
        [SerializeField] private float tweenTo;

        private Coroutine coroutine;
        
        public void StartTween(float time) {
            if(coroutine != null) StopCoroutine(coroutine);
            coroutine = StartCoroutine(tween(time, false));
        }

        public void StartReverseTween(float time) {
            if(coroutine != null) StopCoroutine(coroutine);
            coroutine = StartCoroutine(tween(time, true));
        }
        
        private IEnumerator tween(float seconds, bool reverse = false) {
            foreach (var percentage in new CoroutineInterval(seconds.seconds(), TimeScale.UnscaledTime)) {
                // Forward runs tweenFrom to tweenTo and reverse runs back. For example, from 0 to
                // 1 at percentage 0.25, forward gives Lerp(1, 0, 0.75) = 0.25.
                spriteRenderer.material.SetFloat("_Cutoff", reverse 
                    ? Mathf.Lerp(tweenFrom, tweenTo, 1-percentage.value) 
                    : Mathf.Lerp(tweenTo, tweenFrom, 1-percentage.value));
                yield return null;
            }
            
            // Sets the exact end value after the loop, whatever the last yielded percentage was.
            spriteRenderer.material.SetFloat("_Cutoff", reverse 
                ? tweenFrom 
                : tweenTo);
        }
    }
}
