/*
 * Checks sound playback through the engine's AudioSources. sound wraps one clip of a given length
 * in a SoundInfo, and playing finds sources currently playing a clip by its name. The tests cover
 * a trigger zone that plays once for the car body, event sounds that outlive a scene load only
 * when asked, and AudioPlayer's pooled binding that fades a clip and is then reused.
 */
using System.Linq;
using Assets.Code.Utils;
using Assets.modules.module_sounds;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>Sounds that level objects play, heard as the engine's AudioSources.</summary>
public class SoundTests : LevelTest {
  static SoundInfo sound(string name, float length = 2) {
    var s = ScriptableObject.CreateInstance<SoundInfo>();
    s.name = name;
    // The clip length decides when the source stops playing.
    TestUtil.set(s, "_clips", new[] { new AudioClip { name = name, length = length } });
    return s;
  }
  static AudioSource[] playing(string name) =>
    Host.allObjects().SelectMany(g => g.GetComponents<AudioSource>()).Where(a => a.isPlaying && a.clip.name == name).ToArray();

  [Fact]
  public void soundEffectOnTriggerPlaysOnceWhenTheCarBodyDrivesIn() {
    // The car body is on layer 8 and the wheel on layer 9; only the body is meant to start the
    // sound.
    GameObject zone = new GameObject("zone"), car = new GameObject("car") { layer = 8 }, wheel = new GameObject("wheel") { layer = 9 };
    Host.build(() => {
      foreach (var g in new[] { zone, car, wheel }) g.AddComponent<BoxCollider2D>();
      var s = add(zone, "Assets.Code.Sounds.SoundEffectOnTrigger");
      TestUtil.set(s, "_sound", sound("splash"));
      TestUtil.set(s, "onlyOnce", true);
    });
    Host.step();
    // A wheel entering the zone plays nothing.
    Host.trigger(zone, wheel);
    Assert.Empty(playing("splash"));
    Host.trigger(zone, car);
    Assert.Single(playing("splash"));
    Host.stepSeconds(1);
    // With onlyOnce set, entering the zone again within the clip adds no second source.
    Host.trigger(zone, car);
    Assert.Single(playing("splash"));
    // 1 + 1.1 = 2.1 seconds passes the 2-second clip, so the source has stopped and its "Sound
    // splash" object is gone.
    Host.stepSeconds(1.1f);
    Assert.Empty(playing("splash"));
    Assert.DoesNotContain(Host.allObjects(), g => g.name == "Sound splash");
  }

  [Fact]
  public void codeEventPlaySoundPlaysAtItsVolumeAndOutlivesTheSceneOnlyWhenAsked() {
    Host.registerScene("level", () => {
      var go = new GameObject("events");
      foreach (var (n, keep) in new[] { ("horn", true), ("bell", false) }) {
        var e = go.AddComponent<Assets.modules.code_events_fkr.events.CodeEventPlaySound>();
        // Ten-second clips are still playing when the menu scene loads.
        TestUtil.set(e, "sound", sound(n, 10));
        TestUtil.set(e, "volume", 0.5f);
        TestUtil.set(e, "keepPlayingBetweenScenes", keep);
      }
    });
    Host.registerScene("menu", () => new GameObject("menu"));
    SceneManager.LoadScene("level");
    Host.step();
    foreach (var e in GameObject.Find("events").GetComponents<Assets.modules.code_events_fkr.events.CodeEventPlaySound>()) e.onEvent();
    Assert.Equal(0.5f, Assert.Single(playing("horn")).volume);
    Assert.Single(playing("bell"));
    SceneManager.LoadScene("menu");
    Host.step();
    // Only the horn, which asked to keep playing, survives the menu load.
    Assert.Single(playing("horn"));
    Assert.Empty(playing("bell"));
  }

  [Fact]
  public void audioBindingFadesItsClipInAndOutThenGoesBackToThePool() {
    // The prefab gives the pool an AudioBinding wired to its own AudioSource.
    var binding = Host.prefab("audio", g => g.AddComponent<AudioBinding>().audioSource = g.AddComponent<AudioSource>());
    AudioPlayer.init(new AudioPlayer(binding.GetComponent<AudioBinding>()));
    var wind = new AudioWithFade { clip = new AudioClip { name = "wind", length = 10 }, volume = 0.8f, fadeInDuration = 1, fadeOutDuration = 1 };
    Host.step();
    // Plays for 4 seconds, with a 1-second fade at each end.
    AudioPlayer.play(wind, 4);
    var source = Assert.Single(playing("wind"));
    // Eight samples taken every 0.5 s cover 0.5 to 4.0 seconds.
    var volumes = Enumerable.Range(0, 8).Select(_ => { Host.stepSeconds(0.5f); return source.volume; }).ToArray();
    Assert.True(volumes[0] < volumes[1] && volumes[1] <= 0.8f, string.Join(" ", volumes));
    // Samples 3 and 4, taken at 2.0 and 2.5 s, fall in the hold between the fades, where the
    // volume is steady.
    Assert.Equal(volumes[3], volumes[4]);
    // Samples 5 and 6, taken at 3.0 and 3.5 s, fall in the fade-out.
    Assert.True(volumes[6] < volumes[5], string.Join(" ", volumes));
    // 4.0 + 0.2 = 4.2 seconds passes the 4-second play, so the source is stopped and its clip
    // cleared.
    Host.stepSeconds(0.2f);
    Assert.False(source.isPlaying);
    Assert.Null(source.clip);
    AudioPlayer.play(new Audio { clip = new AudioClip { name = "beep", length = 1 } });
    // The next sound gets the same source back, which shows the binding was returned to the pool.
    Assert.Same(source, Assert.Single(playing("beep")));
  }
}
