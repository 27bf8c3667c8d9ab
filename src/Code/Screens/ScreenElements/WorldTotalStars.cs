/*
 * Mirrors the world's total star count into the text field, updating on every change while this
 * game object lives.
 */
using com.beltelor.LORVARELLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

#pragma warning disable 649

namespace Assets.Code.Screens.ScreenElements {
  class WorldTotalStars : MonoBehaviour, IWorldBoundedScreenElement {
    [SerializeField, NotNull] Text text;

    public void init(Models.WorldModel world) {
      world.totalStars.subscribe(gameObject, num => {
        text.text = num.ToString();
      });
    }
  }
}
