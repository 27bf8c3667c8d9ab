/*
 * Engine audio settings read by CarAudioPlayer: the looping clip and its start delay, an optional
 * engine start sound, the base volume, the pitch curve, and an optional touch-only mode with its
 * own fade speed.
 */
using System;
using AdvancedInspector;
using Assets.modules.module_sounds;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.unity_serialization;
using JetBrains.Annotations;
using UnityEngine;
using static AdvancedInspector.HelpType;

namespace Assets.Code.Cars.assets {
  [CreateAssetMenu(menuName = "Game/Audio Data/Car")]
  public class CarAudioDataSO : ScriptableObject {
    [SerializeField, NotNull] SoundInfoOption _startEngine;
    public SoundInfoOption startEngine => _startEngine;
    
    [SerializeField, NotNull] AudioClip _audioClip;
    public AudioClip audioClip => _audioClip;
    
    /// <summary>
    /// Seconds added to the DSP time when playback of the looping clip is scheduled.
    /// </summary>
    [SerializeField] float _audioDelay;
    public float audioDelay => _audioDelay;

    [Serializable]
    public class OnlyOnTouch {
      /// <summary>
      /// Multiplied by Time.deltaTime to give the per-frame lerp factor toward the target volume.
      /// </summary>
      [SerializeField] float _touchFadeSpeed = 1;
      public float touchFadeSpeed => _touchFadeSpeed;
    }
    
    [SerializeField, Help(
      Information, 
      "Only play this sound if player is pressing gas."
    )] OnlyOnTouchOption _onlyOnTouch;
    public Option<OnlyOnTouch> onlyOnTouch => _onlyOnTouch;
    [Serializable] class OnlyOnTouchOption : UnityOption<OnlyOnTouch> {}
    
    [SerializeField] float _volume = 1;
    public float volume => _volume;

    [SerializeField] float _initialPitch = 0.8f;
    public float initialPitch => _initialPitch;

    /// <summary>
    /// Pitch starts at initialPitch and rises by speedPitch per unit of body speed while going
    /// forward, capped at maxPitch; at speed 20 that gives 0.8 + 20 × 0.05 = 1.8.
    /// </summary>
    [SerializeField] float _speedPitch = 0.05f;
    public float speedPitch => _speedPitch;

    [SerializeField] float _maxPitch = 3;
    public float maxPitch => _maxPitch;
  }
}
