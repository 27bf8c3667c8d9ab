/*
 * Lets TweenFloatBase drive BlockLightManager.lightDistance: SetOriginalValue reads the current
 * distance, and SetValue writes a new one.
 */
using Assets.Code.Blocks;
using UnityEngine;

namespace Assets.MiniScripts.Util
{
    [RequireComponent(typeof(BlockLightManager))]
    class TweenBlockLightManagerDistance : TweenFloatBase<BlockLightManager>
    {
        /// <summary>
        /// Writes the new distance and returns originalValue, not the value just set.
        /// </summary>
        public override float SetValue(float value = 0f)
        {
            component.lightDistance = value;
            return originalValue;
        }
        public override float SetOriginalValue()
        {
           return component.lightDistance;
        }
    }
}
