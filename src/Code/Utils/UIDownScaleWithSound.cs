/*
 * Adds an optional click sound to UIDownScale, played after the base pointer-up handling runs.
 */
using Assets.modules.module_sounds;
using com.beltelor.LORVARELLib.Components.ui;
using UnityEngine;

namespace Assets.Code.Utils {
  public class UIDownScaleWithSound : UIDownScale {
    [Header("Optional")]
    public SoundInfo clickSound;

    public override void onPointerUp() {
      base.onPointerUp();
      clickSound.playIfSet();
    }
  }
}
