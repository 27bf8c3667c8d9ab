/*
 * A star that either animates in with particles and a delayed sound, or jumps straight to a set or
 * unset state. animate restarts the DOTween animation and plays the sound after soundEffectDelay
 * seconds, skipping it if soundEffect is missing when the delay ends. setActive pauses the
 * animation and snaps it to the 1 mark or rewinds it. Enabling the object clears leftover
 * particles.
 */
using Assets.modules.module_sounds;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Concurrent;
using DG.Tweening;
using UnityEngine;
using ASync = com.beltelor.LORVARELLib.Concurrent.ASync;

namespace Assets.Code.Screens.Bindings {
  public class StarWithParticlesBinding : MonoBehaviour, IMB_OnEnable {
    public DOTweenAnimation animation;
    public ParticleSystem particles;
    public SoundInfo soundEffect;
    public float soundEffectDelay;
    public void animate() {
      animation.DORestart();
      animation.DOPlay();
      particles.Play();
      ASync.WithDelay(soundEffectDelay, () => {
        if (soundEffect) soundEffect.play();
      });
    }

    public void setActive(bool active) {
      animation.DOPause();
      if (active) {
        animation.DOGoto(1);
      }
      else {
        animation.DORewind();
      }
    }

    public void OnEnable() { particles.Clear(); }
  }
}
