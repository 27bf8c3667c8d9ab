// The game's sound module: sounds kept as assets and played through the engine's AudioSource.
using System;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.unity_serialization;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace Assets.modules.module_sounds {
  /// <summary>
  /// This one player preference is checked by SoundInfo.play and
  /// ContinuousSoundPlayer.playWithVolume, and it defaults to on.
  /// </summary>
  public static class AudioSettings {
    public static readonly PrefVal<bool> soundsEnabled = PrefVal.player.boolean("sounds-enabled", true);
  }

  // A sound effect: one of its clips, picked at random, at its volume.
  [CreateAssetMenu(menuName = "Sound Info")]
  public class SoundInfo : ScriptableObject {
    [SerializeField] AudioClip[] _clips = new AudioClip[0];
    [SerializeField, Range(0, 1)] float _volume = 1;

    // Which scenes the playing sound lives in: it goes away when they unload.
    public struct PlayIn {
      /// <summary>
      /// When all is set it wins over scene. activeScene has neither, so place does nothing and the
      /// new object stays in whichever scene Unity put it.
      /// </summary>
      readonly Option<Scene> scene;
      readonly bool all;
      PlayIn(Option<Scene> scene, bool all) { this.scene = scene; this.all = all; }

      public static PlayIn allScenes => new PlayIn(Option<Scene>.None, true);
      public static PlayIn activeScene => new PlayIn(Option<Scene>.None, false);
      public static PlayIn given(Scene scene) => new PlayIn(F.some(scene), false);

      public void place(GameObject go) {
        // DontDestroyOnLoad keeps the object through scene loads.
        if (all) Object.DontDestroyOnLoad(go);
        else foreach (var s in scene) SceneManager.MoveGameObjectToScene(go, s);
      }
    }

    // A playing sound, which can be stopped.
    public struct AudioOperations {
      /// <summary>
      /// empty has no source, so calling stop on it does nothing.
      /// </summary>
      public static readonly AudioOperations empty = new AudioOperations();
      readonly AudioSource source;
      public AudioOperations(AudioSource source) { this.source = source; }
      /// <summary>
      /// Destroys the whole sound object, not just the AudioSource. It also does nothing once the
      /// object is already gone.
      /// </summary>
      public void stop() { if (source) Object.Destroy(source.gameObject); }
    }

    public AudioOperations play(float volume = 1) => play(PlayIn.activeScene, volume);
    public AudioOperations play(AudioMixerGroup group) => play(PlayIn.activeScene, 1, group);

    public AudioOperations play(PlayIn playIn, float volume = 1, AudioMixerGroup group = null) {
      // Returns empty and creates nothing when sounds are off or there are no clips. A null clip
      // picked below does the same.
      if (!AudioSettings.soundsEnabled.value || _clips.Length == 0) return AudioOperations.empty;
      // The int overload of Random.Range excludes the upper bound, so any index from 0 to Length -
      // 1 can be picked.
      var clip = _clips[Random.Range(0, _clips.Length)];
      if (!clip) return AudioOperations.empty;
      var go = new GameObject($"Sound {name}");
      playIn.place(go);
      var source = go.AddComponent<AudioSource>();
      source.clip = clip;
      // The two volumes multiply, so an asset at 0.5 played at 0.8 sounds at 0.4.
      source.volume = _volume * volume;
      source.outputAudioMixerGroup = group;
      source.Play();
      // Removes the object after one play of the clip, though stop can end it sooner.
      Object.Destroy(go, clip.length);
      return new AudioOperations(source);
    }
  }

  [Serializable] public class SoundInfoOption : UnityOption<SoundInfo> {
    /// <summary>
    /// Lets a SoundInfoOption field be passed wherever an Option&lt;SoundInfo&gt; is expected.
    /// </summary>
    public static implicit operator Option<SoundInfo>(SoundInfoOption o) => o.value;
  }

  public static class SoundInfoExts {
    /// <summary>
    /// These overloads skip an unset sound, and the Option and UnityOption overloads unwrap the
    /// value first.
    /// </summary>
    public static void playIfSet(this SoundInfo sound) { if (sound) sound.play(); }
    public static void playIfSet(this SoundInfo sound, SoundInfo.PlayIn playIn) { if (sound) sound.play(playIn); }
    public static void playIfSet(this Option<SoundInfo> sound) { foreach (var s in sound) s.playIfSet(); }
    public static void playIfSet(this UnityOption<SoundInfo> sound) => sound.value.playIfSet();
  }

  // A looping sound, whose volume may fall with distance from the camera.
  [CreateAssetMenu(menuName = "Continuous Sound Info")]
  public class ContinuousSoundInfo : ScriptableObject {
    [SerializeField] AudioClip _clip;
    [SerializeField, Range(0, 1)] float _volume = 1;
    public AudioClip clip => _clip;
    public float volume => _volume;

    // The curve, read at distance / maxDistance from the main camera, gives the volume.
    public static float calculateVolume(Vector3 position, AnimationCurve curve, float maxDistance) {
      var camera = Camera.main;
      // With no main camera, or with maxDistance at zero or below, the volume is full.
      if (!camera || maxDistance <= 0) return 1;
      // Vector2.Distance ignores z, so camera depth does not count. For example, 5 units away with
      // maxDistance 10 reads the curve at 0.5, and anything past 10 reads it at 1.
      var distance = Vector2.Distance(camera.transform.position, position);
      return Mathf.Clamp01(curve.Evaluate(Mathf.Clamp01(distance / maxDistance)));
    }
  }

  public class ContinuousSoundPlayer : MonoBehaviour {
    [SerializeField] ContinuousSoundInfo _sound;
    [SerializeField] bool _playOnEnable;
    AudioSource source;

    public void init(ContinuousSoundInfo sound, bool playOnEnable, bool playNow) {
      _sound = sound;
      _playOnEnable = playOnEnable;
      if (playNow) play();
    }

    /// <summary>
    /// OnEnable plays only when _playOnEnable is set. OnDisable always stops playback but keeps the
    /// source.
    /// </summary>
    void OnEnable() { if (_playOnEnable) play(); }
    void OnDisable() => stop();

    public bool isPlaying => source && source.isPlaying;
    public void play() => playWithVolume(1);

    public void playWithVolume(float volume) {
      if (!_sound || !_sound.clip || !AudioSettings.soundsEnabled.value) return;
      // The AudioSource is added once and reused by later calls.
      if (!source) source = gameObject.AddComponent<AudioSource>();
      source.clip = _sound.clip;
      source.loop = true;
      setVolume(volume);
      // Play runs only when nothing is playing, so a repeated call changes the volume without
      // restarting the loop.
      if (!source.isPlaying) source.Play();
    }

    /// <summary>
    /// setVolume does nothing until the first play has created the source. When a sound is set, the
    /// given volume is scaled by the asset's volume.
    /// </summary>
    public void setVolume(float volume) { if (source) source.volume = _sound ? _sound.volume * volume : volume; }
    public void stop() { if (source) source.Stop(); }
  }

  // Plays a sound effect from where its object is, at the volume that position gets.
  public class SoundEffectPlayer : MonoBehaviour {
    /// <summary>
    /// This is static and shared by every player. It returns 1 by default, and replacing it changes
    /// the volume of each later play.
    /// </summary>
    public static Fn<Vector3, float> volumeFromPosition = _ => 1;

    [SerializeField] SoundInfo _sound;

    public void play() => playAtPosition(transform.position);

    public void playAtPosition(Vector3 position) {
      // Plays in this object's own scene, with the value from volumeFromPosition multiplying the
      // asset's volume.
      if (_sound) _sound.play(SoundInfo.PlayIn.given(gameObject.scene), volumeFromPosition(position));
    }
  }
}
