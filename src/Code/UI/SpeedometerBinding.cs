/*
 * Rotates a needle transform to show targetPercentage, smoothing it as an average over a ring
 * buffer of recent frames and adding random jitter near the top of the scale. Awake must size the
 * buffer before Update reads it.
 */
using System;
using System.Linq;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.UI {
  public class SpeedometerBinding : MonoBehaviour, IMB_Update, IMB_Awake {
    // @formatter:off
    [SerializeField, NotNull] Transform arrow;
    [SerializeField] float zRotationMin = 135;
    /// <summary>
    /// Percentage 0 maps to zRotationMin and 1 to zRotationMax; Mathf.Lerp clamps, so 0.5 gives 0
    /// degrees.
    /// </summary>
    [SerializeField] float zRotationMax = -135;
    [SerializeField] float twitchOverPercentage = 0.95f;
    [SerializeField] float twitchAngleMax = 5;

    [AdvancedInspector.Inspect, NonSerialized] public float targetPercentage;
    
    [AdvancedInspector.Help(AdvancedInspector.HelpType.Info,
                            "Over how many frames should target percentage be averaged.\n\n" +
                            "Setting this to 1 turns averaging off, while increasing it smooths out arrow movement")]
    [SerializeField, Range(1, 1000)] int averageOverFrames = 30;
      // @formatter:on

      float[] framePercentages;
      int currentFrame;

      public void Awake() {
        framePercentages = new float[averageOverFrames];
      }

      public void Update() {
        var averagePercentage = calculateAverage();
        // At or above the threshold, a random angle from 0 to twitchAngleMax is subtracted each
        // frame.
        var twitchAngle = averagePercentage >= twitchOverPercentage ? UnityEngine.Random.Range(0, twitchAngleMax) : 0;
        var z = Mathf.Lerp(zRotationMin, zRotationMax, averagePercentage) - twitchAngle;
        arrow.localEulerAngles = new Vector3(0, 0, z);
      }

      float calculateAverage() {
        // Advances the index before writing and wraps at the buffer size. The average counts all
        // slots, including the zeros from Awake, so the needle climbs gradually at first.
        currentFrame = (currentFrame + 1) % averageOverFrames;
        framePercentages[currentFrame] = targetPercentage;
        return framePercentages.Average();
      }
    }
  }
