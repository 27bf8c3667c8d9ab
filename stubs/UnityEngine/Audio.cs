// Stand-in for the Unity engine (UnityEngine, UnityEngine.Audio): audio sources, clips, listener and mixer groups; they keep state and sound nothing.
using System;
using UnityEngine.Audio;

namespace UnityEngine {
  public sealed class AudioClip : Object {
    public float length { get; set; }
  }

  public static class AudioSettings {
    public static double dspTime => Time.unscaledTime;
  }

  public sealed class AudioListener : Behaviour { }

  /// <summary>Plays nothing: isPlaying holds from Play (or its scheduled start) until Stop, or until the clip's length has passed unless it loops.</summary>
  public sealed class AudioSource : Behaviour {
    [NonSerialized] double start;
    [NonSerialized] bool playing;
    public AudioClip clip { get; set; }
    public AudioMixerGroup outputAudioMixerGroup { get; set; }
    public float volume { get; set; } = 1;
    public float pitch { get; set; } = 1;
    public bool loop { get; set; }
    public bool playOnAwake { get; set; } = true;
    float elapsed => (float)(Time.unscaledTime - start) * Mathf.Abs(pitch);
    float length => clip != null ? clip.length : 0;
    public bool isPlaying => playing && elapsed >= 0 && (loop || elapsed <= length);
    public float time {
      get => !isPlaying ? 0 : loop && length > 0 ? elapsed % length : elapsed;
      set => start = Time.unscaledTime - value / Mathf.Max(Mathf.Abs(pitch), 1e-6f);
    }
    public void Play() => PlayScheduled(Time.unscaledTime);
    public void PlayScheduled(double time) { if (clip == null) return; playing = true; start = time; }
    public void Stop() => playing = false;
    public void Pause() => playing = false;
    void OnEnable() { if (playOnAwake && !playing) Play(); }
    void OnDisable() => Stop();
  }
}

namespace UnityEngine.Audio {
  public class AudioMixerGroup : Object { }
  /// <summary>The mixer snapshot last transitioned to is the current one.</summary>
  public class AudioMixerSnapshot : Object {
    public static AudioMixerSnapshot current { get; private set; }
    public void TransitionTo(float timeToReach) => current = this;
  }
}
