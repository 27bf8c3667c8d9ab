/*
 * In Start, tints the referenced Spine skeleton with one fixed colour through Skeleton.SetColor.
 */
using com.beltelor.LORVARELLib.Components.Interfaces;
using JetBrains.Annotations;
using Spine.Unity;
using UnityEngine;

namespace Assets.MiniScripts.Util
{
    class SpineColor: MonoBehaviour, IMB_Start
    {
        [NotNull, SerializeField] private SkeletonAnimation skeletonAnimation;
        [SerializeField] private Color color;
        public void Start() {
            skeletonAnimation.Skeleton.SetColor(color);
        }
    }
}
