/*
 * Tracks whether the player's car was last seen sick and switches its audio when that changes. run
 * compares the car's materialChanged flag with the stored flag. It calls nextState only on a
 * difference and writes the returned state back through the ref. Nothing happens for a car that is
 * not a player car or when the world has no sick-car audio data. Equality and hashing depend only
 * on the single flag.
 */
using Assets.Code.Cars.assets;
using Assets.modules.module_sounds;
using System;
using com.beltelor.LORVARELLib.Logger;
using static com.beltelor.LORVARELLib.Functional.F;
using UnityEngine;
using AudioSettings = Assets.modules.module_sounds.AudioSettings;

namespace Assets.Code.Screens.play {
  internal struct SickCarStateMachine: IEquatable<SickCarStateMachine> {
    public readonly bool carWasSick;

    /// <summary>
    /// Sick forces pitch 1, caps volume at sickVolume and loops the sick clip; healthy clears both
    /// overrides and restores the car's own clip. Each path plays its one-shot sound only when
    /// sounds are enabled.
    /// </summary>
    private SickCarStateMachine nextState(bool carIsSick, CarAudioPlayer audioPlayer, SickCarAudioData data) {
      if (Log.d.isDebug()) Log.d.debug($"{nameof(SickCarStateMachine)} state transition: {nameof(carWasSick)}={carWasSick}, {nameof(carIsSick)}={carIsSick}");

      if (carIsSick) {

        audioPlayer.forcedPitch = some(1f);
        audioPlayer.forcedMaxVolume = some(data.sickVolume);
        audioPlayer.changeAudioClip(data.sickAudio, true);
        if (AudioSettings.soundsEnabled.value) data.gotSickSound.playIfSet();
      }
      else {
        // The chained assignment clears both overrides with the same empty value.
        audioPlayer.forcedPitch = audioPlayer.forcedMaxVolume = none<float>();
        audioPlayer.changeAudioClip(audioPlayer.data.audioClip, true);
        if (AudioSettings.soundsEnabled.value) data.healSound.playIfSet();
      }

      return new SickCarStateMachine(carIsSick);
    }

    /// <summary>
    /// The state is taken by ref because it is a struct; a returned copy would otherwise be lost to
    /// the caller.
    /// </summary>
    public static void run(ref SickCarStateMachine state, BaseCar car, WorldBinding world) {
      var playerCarOpt = car.maybePlayerCar;
      foreach (var playerCar in playerCarOpt) {
        var sickCarAudioData = world.sickCarAudioData;
        foreach (var sickData in sickCarAudioData) {
          var carIsSick = car.materialChanged;
          var stateCarWasSick = state.carWasSick;
          // Stored false and materialChanged true take the sick path once; later calls that still
          // read true do nothing until the value flips.
          if (stateCarWasSick != carIsSick) {
            state = state.nextState(carIsSick, playerCar.carAudioPlayer, sickData);
          }
        }
      }
    }

    public override string ToString() => $"{nameof(SickCarStateMachine)}({nameof(carWasSick)}: {carWasSick})";
    public override int GetHashCode() {
      unchecked {
        var result = 0;
        // Because result starts at 0, the hash equals the hash of carWasSick.
        result = (result*397) ^ carWasSick.GetHashCode();
        return result;
      }
    }
    public bool Equals(SickCarStateMachine other) => carWasSick.Equals(other.carWasSick);
    public override bool Equals(object obj) {
      if (ReferenceEquals(null, obj)) return false;
      return obj is SickCarStateMachine && Equals((SickCarStateMachine)obj);
    }
    public static bool operator ==(SickCarStateMachine left, SickCarStateMachine right) => left.Equals(right);
    public static bool operator !=(SickCarStateMachine left, SickCarStateMachine right) => !left.Equals(right);
    public SickCarStateMachine(bool carWasSick) { this.carWasSick = carWasSick; }
  }
}
