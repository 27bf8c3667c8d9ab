/*
 * A level-select button that shows a level's number and lock state, styled from a world's binding,
 * and reports clicks as that level's id. Awake builds the click stream, which reads levelId at
 * click time, so setWorld or setLevelId must run before clicks carry a meaningful id.
 */
using System;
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
using UnityEngine.Serialization;
using UnityEngine.UI;

// ReSharper disable InconsistentNaming
namespace Assets.Code {
  public class LevelButton: MonoBehaviour, IMB_Awake {
    [SerializeField] protected Text label;
    [SerializeField]
    protected Image lockImage;
    [SerializeField]
    protected Image background;

    public IObservable<LevelId> onClick;
    public LevelId levelId { get; private set; }

    public void Awake() {
      onClick = this.gameObject.uiClick().map(_ => levelId);
    }

    public void setLevelId(LevelId levelId) {
      this.levelId = levelId;
      // Ids are zero-based, so id 0 shows as "1".
      label.text = (levelId.value + 1).ToString();
    }

    public virtual void setWorld(
      [NotNull] WorldModel world, LevelId levelId
    ) {
      setLevelId(levelId);

      world.binding.levelNumberStyle.applyStyle(label);
      background.sprite = world.binding.levelButtonImage;
      // Uses the world's level-select lock icon when it has one, else its general lock icon.
      lockImage.sprite = world.binding.optionalLockIconLevelSelect.getOrElse(world.binding.lockIcon);
      
      var canPlay = world.canPlayLevel(levelId);
      label.gameObject.SetActive(canPlay);
      lockImage.gameObject.SetActive(!canPlay);
      
      // The press effect and the pulsing run only on playable levels; each loop touches only the
      // components it finds, so a button without them is skipped.
      foreach (var c in gameObject.GetComponentSafe<UIDownScaleWithSound>()) c.enabled = canPlay;
      foreach (var s in gameObject.GetComponentSafe<SinusoidScale>()) {
        s.enabled = canPlay;
        // Staggers the pulse phase in rows of four, so neighbours are out of step: id 5 gives (1/4
        // + 1/6) * -0.3 = -0.125.
        s.setTimeShift((levelId.value % 4 / 4f + (levelId.value / 4) / 6f) * -.3f);
      }
      // A locked level's background gets alpha 150/256, about 0.59, instead of full opacity.
      background.color = canPlay ? Color.white : Color.white.withAlpha(150f/256);
      
    }
  }
}
