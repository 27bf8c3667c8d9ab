using Assets.modules.module_sounds;
using com.beltelor.TLPLib.Components.Interfaces;
using com.beltelor.TLPLib.Concurrent;
using DG.Tweening;
using UnityEngine;
using ASync = com.beltelor.TLPLib.Concurrent.ASync;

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
