/*
 * Holds scene references for trick feedback: a container, the wheelie tween, backflip and
 * frontflip effect bindings, and their sounds.
 */
using System;
using Assets.Code.Screens.Bindings;
using Assets.modules.module_sounds;
using com.beltelor.LORVARELLib.unity_serialization;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Screens.PlayUI {
  public class TricksBinding : MonoBehaviour {
		[NotNull] public GameObject container;
		public DOTweenAnimation wheelieAnim;
		public BackflipEffectBinding backFlipAnim;
		public BackflipEffectBinding frontFlipAnim;
		public SoundInfo backFlipSound ;
		public SoundInfo frontFlipSound;
		public SoundInfo wheelieSound ;
	}
  /// <summary>
  /// A serializable optional wrapper, so a TricksBinding reference can be left unset in the
  /// inspector.
  /// </summary>
  [Serializable] public class TricksBindingOption:UnityOption<TricksBinding>{}
}
