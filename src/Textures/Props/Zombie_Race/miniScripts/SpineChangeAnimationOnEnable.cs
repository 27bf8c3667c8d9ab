/*
 * When enabled, it picks a random name from animationNames and sets it on a Spine
 * SkeletonAnimation one frame later. It uses the assigned reference or else one on the same
 * object, and if neither exists it logs an error with the object's path up to the root.
 */
using System;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Concurrent;
using Spine.Unity;
using UnityEngine;

namespace Assets.Textures.Props.Zombie_Race.miniScripts {
    class SpineChangeAnimationOnEnable : MonoBehaviour, IMB_OnEnable {
        public SkeletonAnimation skeletonAnimation;
        [SpineAnimation]
        public string[] animationNames;
        
        public void OnEnable() {
            if (skeletonAnimation == null) {
                var customAnimStickMan = gameObject.GetComponent<SkeletonAnimation>();

                if (customAnimStickMan) {
                    WaitForNextFrame(customAnimStickMan);
                } else Debug.LogError("No skeleton animation for : " + getRecursiveNames(gameObject.transform));
            } else {
                WaitForNextFrame(skeletonAnimation);
            }
        }

        void WaitForNextFrame(SkeletonAnimation sa) {
            ASync.NextFrame(
                this,
                () =>
                    sa.AnimationName = animationNames[UnityEngine.Random.Range(0, animationNames.Length)]
            );
        }

        /// <summary>
        /// It recurses up the parents and lists names from this object to the root, for example
        /// "Arm &lt;- Body &lt;- Player".
        /// </summary>
        string getRecursiveNames(Transform transform) {
            if (transform.parent == null) {
                return transform.gameObject.name;
            }
            return transform.gameObject.name + " <- " + getRecursiveNames(transform.parent);
        }
    }
}
