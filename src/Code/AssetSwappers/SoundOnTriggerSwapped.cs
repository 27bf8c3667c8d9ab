/*
 * Plays a sound the first time a collider on the body layer enters this object's 2D trigger. The
 * two extract overrides give SwapBase the level part's string-keyed sound table and each entry's
 * SoundInfo array, and awake keeps whichever element the base class passes for later playback.
 */
using System.Collections.Generic;
using Assets.Code;
using Assets.modules.module_sounds;
using UnityEngine;

namespace Code.AssetSwappers
{
    public class SoundOnTriggerSwapped : SwapBase<WorldBindingLevelPart.SoundInfoArray, SoundInfo>
    {
        private bool triggered;
        private SoundInfo soundInfo;

        public void OnTriggerEnter2D(Collider2D collision)
        {
            // The flag is never reset, so the sound plays at most once per instance; other layers
            // are ignored.
            if (triggered || collision.gameObject.layer != (int)unity_setting_handles.Layers.Body)
                return;
            triggered = true;
            soundInfo.play();
        }

        protected override IDictionary<string, WorldBindingLevelPart.SoundInfoArray> extract(
            WorldBindingLevelPart lp)
        {
            return lp.assetSwapSoundInfo;
        }

        protected override SoundInfo[] extract(WorldBindingLevelPart.SoundInfoArray arrayStruct)
        {
            return arrayStruct.array;
        }

        protected override void awake(SoundInfo element)
        {
            soundInfo = element;
        }

        protected override string typeName => "SoundOnTriggerSwapped";
    }
}
