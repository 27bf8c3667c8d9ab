/*
 * On Awake, gives each listed DOTweenAnimation its own random duration between from and to.
 */
using com.beltelor.LORVARELLib.Components.Interfaces;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.MiniScripts.Util
{
    class RandomDoTweenDuration : MonoBehaviour, IMB_Awake
    {
        [SerializeField, NotNull] private DOTweenAnimation[] animations;
        [SerializeField] private float from;
        [SerializeField] private float to;
        public void Awake() {
            foreach(var x in animations){
                // Each animation draws separately, so their durations differ from one another.
                x.duration = Random.Range(from, to);
            }

        }
    }
}
