/*
 * Plays a car's looping engine sound through an AudioSource that it adds to the car, scheduling
 * playback after the configured delay and firing the start sound if one is set. everyFrame stores
 * the forward flag and recomputes pitch and volume. Pitch follows body speed unless forced. Volume
 * follows the sound setting and any forced maximum, and for wheeled cars in touch-only mode, wheel
 * contact. changeAudioClip swaps the clip and restarts playback.
 */
using Assets.modules.module_sounds;
using com.beltelor.LORVARELLib.Functional;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Audio;

namespace Assets.Code.Cars.assets {
  public class CarAudioPlayer {
    public readonly CarAudioDataSO data;
    readonly BaseCar car;
    readonly AudioSource audio;
    bool goForward;
    
    [PublicAPI] public Option<float> forcedMaxVolume = Option<float>.None;
    [PublicAPI] public Option<float> forcedPitch = Option<float>.None;
    
    public CarAudioPlayer(BaseCar car, AudioMixerGroup carAudioGroup, CarAudioDataSO data) {
      this.car = car;
      this.data = data;

      audio = car.gameObject.AddComponent<AudioSource>();
      audio.clip = data.audioClip;
      audio.loop = true;
      audio.outputAudioMixerGroup = carAudioGroup;
      
      // Volume and pitch are set before playback is scheduled, so the first audible frame already
      // uses them.
      recalculateVolumeAndPitch();
      audio.PlayScheduled(UnityEngine.AudioSettings.dspTime + data.audioDelay);
      // Start engine sound
      if (Assets.modules.module_sounds.AudioSettings.soundsEnabled.value && data.startEngine.isSome)
        data.startEngine.__unsafeGetValue.play(carAudioGroup);
    }

    public void everyFrame(bool goForward) {
      this.goForward = goForward;
      recalculateVolumeAndPitch();
    }

    public void changeAudioClip(AudioClip clip, bool forceRestart = true) {
      var prev = audio.clip;
      audio.clip = clip;
      // The non-short-circuit | restarts playback when the clip changed or when a restart is
      // forced.
      if (prev != clip | forceRestart) {
        audio.Play();
      }
      recalculateVolumeAndPitch();
    }

    void recalculateVolumeAndPitch() {
      // Unity's bool check is false once the car is destroyed, so nothing is updated after that.
      if (!car) return;

      audio.pitch = forcedPitch
        .getOrElse(Mathf.Min(
          data.initialPitch + (goForward ? car.body.velocity.magnitude * data.speedPitch : 0),
          data.maxPitch)
        );
      audio.volume = calculateVolume();
    }

    float calculateVolume() {
      var maxVolume = forcedMaxVolume.getOrElse(data.volume);
      
      if (!Assets.modules.module_sounds.AudioSettings.soundsEnabled.value) 
        return 0;
      
      if (
        data.onlyOnTouch.isSome && car is BaseCarWithWheels withWheels
      ) {
        var onlyOnTouch = data.onlyOnTouch.__unsafeGetValue;
        var newVolume = 0f;
        if (
          withWheels.leftWheel.IsTouchingLayers() 
          || withWheels.rightWheel.IsTouchingLayers()
        ) {
          newVolume = maxVolume;
        }
        // Eases from the current volume toward 0 or the maximum; at 60 fps with fade speed 1, each
        // frame closes about 1/60 of the remaining gap.
        return Mathf.Lerp(
          audio.volume, newVolume, 
          Time.deltaTime * onlyOnTouch.touchFadeSpeed
        );
      } 
      else {
        return maxVolume;
      }
    }
  }
}
