/*
 * Holds the inspector-set pieces of the finishing-place display: animations, place text, trophy
 * image and background. Trophies maps places one to three to sprite and multiplier data, returning
 * an empty Option for any other place. The first place's multiplier doubles as the box's
 * denominator.
 */
using System;
using Assets.Code.Models;
using com.beltelor.LORVARELLib.Functional;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Assets.Code.Screens.LevelFinish {
  public class WinningBoxRc : MonoBehaviour {
    [NotNull] public DOTweenAnimation placeTextAnimation;
    [NotNull] public DOTweenAnimation trophyAnimation;
    [NotNull] public Text placeText;
    [NotNull] public Image placeTrophy;
    [NotNull] public Image background;

    /// <summary>
    /// FormerlySerializedAs lets Unity load data stored under the older field name, here and in the
    /// structs below.
    /// </summary>
    [SerializeField, FormerlySerializedAs("trophies")]
    Trophies _trophies;

    public Trophies trophies => _trophies;

    /// <summary>
    /// Read from the first-place trophy, so changing that multiplier changes the denominator too.
    /// </summary>
    public int denominator => trophies.first.multiplier;

    [Serializable]
    public struct Trophies {
      [SerializeField, FormerlySerializedAs("first")]
      TrophyData _first;
      [SerializeField, FormerlySerializedAs("second")]
      TrophyData _second;
      [SerializeField, FormerlySerializedAs("third")]
      TrophyData _third;

      public TrophyData first => _first;
      public TrophyData second => _second;
      public TrophyData third => _third;

      /// <summary>
      /// Only places 1, 2 and 3 match; place 4 or 0 gives none.
      /// </summary>
      public Option<TrophyData> trophyByPlace(FinishPlace place) {
        switch (place.place) {
          case 1:
            return F.some(_first);
          case 2:
            return F.some(_second);
          case 3:
            return F.some(_third);
          default:
            return F.none<TrophyData>();
        }
      }
    }

    [Serializable]
    public struct TrophyData {
      [SerializeField, FormerlySerializedAs("trophySprite"), NotNull]
      Sprite _trophySprite;
      [SerializeField, FormerlySerializedAs("multiplierSprite"), NotNull]
      Sprite _multiplierSprite;
      [SerializeField, FormerlySerializedAs("multiplier")]
      int _multiplier;

      public Sprite trophySprite => _trophySprite;
      public Sprite multiplierSprite => _multiplierSprite;
      public int multiplier => _multiplier;
    }
  }
}
