/*
 * Per-car asset, created from the Game/Car Assets menu, that holds an optional car selection sound
 * and an optional custom engine audio asset.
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

  [CreateAssetMenu(menuName = "Game/Car Assets")]
  public class CarAssetsSO : ScriptableObject {
    [SerializeField, NotNull, Help(Information, "Sound that plays when you select a car.")] 
    SoundInfoOption _carSelectSound;
    public Option<SoundInfo> carSelectSound => _carSelectSound;

    [SerializeField, NotNull, Help(Information, "Running engine sound.")] 
    UnityOptionCarAudio _customCarAudio;
    /// <summary>
    /// Reads the wrapper's value; None means this car has no custom engine audio set.
    /// </summary>
    public Option<CarAudioDataSO> maybeCustomCarAudio => _customCarAudio.value;

    [Serializable] class UnityOptionCarAudio : UnityOption<CarAudioDataSO> {}
  }
}
