/*
 * A map-style level button whose stars appear on every unlocked level, each showing either its
 * earned sprite or the shared inactive sprite. The background sprite is chosen by the block of
 * levels the id falls in. Locked levels hide their stars and label and get the inactive
 * background.
 */
using Assets.Code.Models;
using UnityEngine;
using com.beltelor.LORVARELLib.Components.animations;
using DG.Tweening;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Extensions;
using UnityEngine.Assertions;
using UnityEngine.Serialization;
using UnityEngine.UI;
using com.beltelor.LORVARELLib.Components.Interfaces;

namespace Assets.Code
{
    class LevelButtonAdvancedMap : LevelButton
    {
        public Image star1, star2, star3, specialStar;
        public Sprite activeNormal, inactive, activeSpecial, inactiveBack;
        public Sprite[] backgrounds;
        /// <summary>
        /// Size of each background block; it must be nonzero, since setWorld divides by it.
        /// </summary>
        public int levelsPerWorld;

        public override void setWorld(WorldModel world, LevelId levelId)
        {
            setLevelId(levelId);

            var achievements = world.getCompletedAchievements(levelId);
            bool canPlay = world.canPlayLevel(levelId);
            setStar(star1, activeNormal, achievements._1, canPlay);
            setStar(star2, activeNormal, achievements._2, canPlay);
            setStar(star3, activeNormal, achievements._3, canPlay);
            setStar(specialStar, activeSpecial, achievements._4, canPlay);

            var canLevelBePlayed = world.canPlayLevel(levelId);
            label.gameObject.SetActive(canLevelBePlayed);

            if (lockImage) lockImage.gameObject.SetActive(!canLevelBePlayed);

            // Ids beyond the last block reuse the final background: with 10 levels per world and 3
            // backgrounds, id 25 gives index 2, and id 42 gives 4, clamped to 2. backgrounds must
            // not be empty.
            int levelIdBackgroundIndex = Mathf.Clamp(levelId.value / levelsPerWorld, 0, backgrounds.Length - 1);
            Sprite levelBackground = backgrounds[levelIdBackgroundIndex];
            background.sprite = canLevelBePlayed ? levelBackground : inactiveBack;
        }

        /// <summary>
        /// Visibility follows unlock state, not completion; completion only chooses between the
        /// active sprite and the inactive one.
        /// </summary>
        void setStar(Image image, Sprite active, bool got, bool levelUnlocked)
        {
            image.gameObject.SetActive(levelUnlocked);
            image.sprite = got ? active : inactive;
        }
    }
}
