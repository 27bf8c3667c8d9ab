/*
 * A level button variant that shows up to four achievement stars, each active only when its
 * achievement is completed. It skips the base class's world styling, sprites, colour and animation
 * setup.
 */
using Assets.Code.Models;
using com.beltelor.LORVARELLib.Components.animations;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using Assets.Code.Utils;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code {
  class LevelButtonAdvanced : LevelButton {
    public Image star1, star2, star3, specialStar;

    public override void setWorld(WorldModel world, LevelId levelId) {
      setLevelId(levelId);

      var achievements = world.getCompletedAchievements(levelId);
      setStar(star1, achievements._1);
      setStar(star2, achievements._2);
      setStar(star3, achievements._3);
      // The fourth achievement drives the special star.
      setStar(specialStar, achievements._4);
      
      var canPlay = world.canPlayLevel(levelId);
      label.gameObject.SetActive(canPlay);
      
      // Lock image and background are optional here and are checked with Unity's object bool test;
      // a locked level hides its background entirely rather than dimming it.
      if(lockImage) lockImage.gameObject.SetActive(!canPlay);
      if(background) background.enabled = canPlay;
    }

    static void setStar(Image image, bool got) {
      image.gameObject.SetActive(got);
    }
  }
}
