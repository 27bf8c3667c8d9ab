/*
 * Audio asset for a car's sick state: a sick clip with its volume, plus heal and got-sick sounds,
 * and a UnityOption wrapper that lets the asset be left unset.
 */
using System;
using Assets.modules.module_sounds;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.unity_serialization;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Cars.assets {
  [CreateAssetMenu(menuName = "Game/Audio Data/Sick Car")]
  public class SickCarAudioData : ScriptableObject {
    [SerializeField, NotNull] AudioClip _sickAudio;
    public AudioClip sickAudio => _sickAudio;

    [SerializeField] float _sickVolume = 1;
    public float sickVolume => _sickVolume;
    
    [SerializeField, NotNull] SoundInfo _healSound;
    public SoundInfo healSound => _healSound;

    [SerializeField, NotNull] SoundInfo _gotSickSound;
    public SoundInfo gotSickSound => _gotSickSound;
  }

  [Serializable]
  public class CarAudioSickDataSOOption : UnityOption<SickCarAudioData> {
    [PublicAPI] public CarAudioSickDataSOOption() { }
    /// <summary>
    /// Lets code build the wrapper from an existing Option.
    /// </summary>
    [PublicAPI] public CarAudioSickDataSOOption(Option<SickCarAudioData> value) : base(value) { }
  }
}
