/*
 * Plays one clip on an AudioSource that survives scene loads, optionally fading the volume in and
 * out. After the clip length, or the requested duration, plus a tenth of a second, it stops,
 * clears the clip and passes itself to the release callback. Fade durations persist between plays
 * until reset zeroes them, so reset must run before a plain play reuses this object.
 */
using System;
using com.beltelor.LORVARELLib.Concurrent;
using UnityEngine;

namespace Assets.Code.Utils {
  public class AudioBinding : MonoBehaviour {
    public AudioSource audioSource;

    /// <summary>
    /// Power applied to the clamped linear fade factor before it is written to the AudioSource
    /// volume.
    /// </summary>
    const float setExponent = 1.660964f;
    const float getExponent = 0.60206f;

    void Awake() {
      DontDestroyOnLoad(this);
    }

    float fadeInDuration;
    float fadeOutDuration;
    float endTime;
    float startTime;
    float maxVolume;

    public Action<AudioBinding> release;

    /// <summary>
    /// Sets no fade durations, so FixedUpdate leaves the volume alone only if reset has already
    /// zeroed them.
    /// </summary>
    public void play(Audio audio) {
      var length = audio.clip.length;
      startTime = Time.unscaledTime;
      endTime = Time.unscaledTime + length;
      audioSource.volume = maxVolume = audio.volume;
      audioSource.clip = audio.clip;
      audioSource.Play();
      ASync.WithDelay(length + 0.1f, finish);
    }
    
    public void play(AudioWithFade audio, float duration) {
      fadeInDuration = audio.fadeInDuration;
      fadeOutDuration = audio.fadeOutDuration;
      startTime = Time.unscaledTime;
      endTime = Time.unscaledTime + duration;
      audioSource.volume = maxVolume = audio.volume;
      audioSource.clip = audio.clip;
      // Starting at a random point and looping lets a short clip fill a longer requested duration.
      if (audio.startAtRandomAndLoop) {
        audioSource.time = UnityEngine.Random.value * audio.clip.length;
        audioSource.loop = true;
      }
      // At this moment the fade-in factor is 0, so the source starts silent instead of at full
      // volume for one step.
      FixedUpdate();
      audioSource.Play();
      ASync.WithDelay(duration + 0.1f, finish);
    }

    /// <summary>
    /// Takes the smaller of the fade-in and fade-out ramps and scales it by maxVolume. For example,
    /// with fadeIn 1, fadeOut 2, duration 10 and maxVolume 0.8, the factor at 0.5 s is min(1,
    /// 9.5/2, 0.5/1) = 0.5, giving 0.4 before the exponent.
    /// </summary>
    void FixedUpdate() {
      if (fadeOutDuration != 0 || fadeInDuration != 0) {
        var volume = 1f;
        if (fadeOutDuration != 0) {
          volume = Mathf.Min(volume, (endTime - Time.unscaledTime) / fadeOutDuration);
        }
        if (fadeInDuration != 0) {
          volume = Mathf.Min(volume, (Time.unscaledTime - startTime) / fadeInDuration);
        }
        volume *= maxVolume;
        // Once the factor reaches maxVolume nothing is written, so the source keeps its last faded
        // volume.
        if (volume < maxVolume) {
          audioSource.volume = Mathf.Pow(Mathf.Clamp01(volume), setExponent);
        }
      }
    }

    /// <summary>
    /// Scheduled by play, so it runs once per play call.
    /// </summary>
    void finish() {
      audioSource.clip = null;
      audioSource.Stop();
      release(this);
    }

    public void reset() {
      audioSource.loop = false;
      fadeInDuration = fadeOutDuration = 0;
    }
  }
}
