/*
 * Plays Audio and AudioWithFade through a pool of AudioBinding copies behind static methods. init
 * must be given an instance before play is called. Each copy the pool creates gets pool.Release as
 * its release callback, so it returns itself when it finishes. reset is passed as the pool's reset
 * action.
 */
using System;
using UnityEngine;
using com.beltelor.LORVARELLib.Extensions;
using Assets.modules.module_sounds;
using Smooth.Pools;

namespace Assets.Code.Utils {
  public class AudioPlayer {
    static AudioPlayer instance;

    public static void init(AudioPlayer player) {
      instance = player;
    }

    public static void play(Audio audio) {
      instance.playAudio(audio);
    }

    public static void play(AudioWithFade audio, float duration) {
      instance.playAudio(audio, duration);
    }

    Pool<AudioBinding> pool;

    public AudioPlayer(AudioBinding binding) {
      pool = new Pool<AudioBinding>(
        () => UnityEngine.Object.Instantiate(binding).tap(a =>
          a.release = pool.Release
        ),
        a => a.reset()
      );
    }

    public void playAudio(Audio audio) {
      // Only plain audio checks the sound setting; the faded overload below plays regardless.
      if (!Assets.modules.module_sounds.AudioSettings.soundsEnabled.value) return;
      // A null clip returns before anything is borrowed.
      if (audio.clip != null) pool.Borrow().play(audio);
    }

    public void playAudio(AudioWithFade audio, float duration) {
      if (audio.clip != null) pool.Borrow().play(audio, duration);
    }
  }
}
