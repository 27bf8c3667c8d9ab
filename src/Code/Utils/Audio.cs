// The game's one-shot audio settings (a clip at a volume) and their faded variant, played by AudioPlayer.
using System;
using UnityEngine;

namespace Assets.Code.Utils {
  [Serializable] public class Audio {
    public AudioClip clip;
    [Range(0, 1)] public float volume = 1;

    public void play() => AudioPlayer.play(this);
  }

  // Fades in and out over the given seconds; may start at a random point and loop.
  [Serializable] public class AudioWithFade : Audio {
    public float fadeInDuration, fadeOutDuration;
    public bool startAtRandomAndLoop;
  }
}
