/*
 * Plays the inherited sound effect where any collider on the Body layer enters this trigger, and
 * at most once when onlyOnce is set.
 */
using Assets.modules.module_sounds;
using UnityEngine;
using com.beltelor.LORVARELLib.Components.Interfaces;

namespace Assets.Code.Sounds {
  class SoundEffectOnTrigger : SoundEffectPlayer, IMB_OnTriggerEnter2D {
    public bool onlyOnce;
    bool triggered;

    public void OnTriggerEnter2D(Collider2D collision) {
      if (onlyOnce && triggered) return;
      if (collision.gameObject.layer == (int) unity_setting_handles.Layers.Body) {
        triggered = true;
        playAtPosition(collision.transform.position);
      }
    }
  }
}
