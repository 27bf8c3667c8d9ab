/*
 * Declares a concrete UnityOption of DOTweenAnimation so the generic option can appear in
 * serialized fields, and WinningsBox, a component holding inspector references to the winnings
 * box's texts, button, particles, animations and coin popups.
 */
using System;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.unity_serialization;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Assets.Code.Screens.LevelFinish {
// @formatter:off
[Serializable] public class UnityOptionDoTweenAnimation : UnityOption<DOTweenAnimation> { }
// @formatter:on

public class WinningsBox : MonoBehaviour {
  /// <summary>
  /// Keeps values saved under the misspelled former name.
  /// </summary>
  [NotNull, FormerlySerializedAs("rigthPileText")] public Text rightPileText;
  [NotNull] public Text leftPileText;
  [NotNull] public CarButtonWon carButton;
  [NotNull] public GameObject boxClosed;
  [NotNull] public DOTweenAnimation boxPopAnimation;
  [NotNull] public ParticleSystem openingFlash;
  [NotNull] public ParticleSystem openingFlashBang;
  [NotNull] public ParticleSystem glitter;
  [NotNull] public CoinClicker coinsToClick;
  [NotNull] public FreeCoinsPopup freeCoinsPopup;
  /// <summary>
  /// Defaults to an empty array so it is not null when nothing is assigned.
  /// </summary>
  [NotNull] public DOTweenAnimation[] enabledBoxAnimations = F.emptyArray<DOTweenAnimation>();
  public int coinsToSpawn;
}
}
