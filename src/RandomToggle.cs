/*
 * Each time it is enabled, deactivates its own GameObject unless a random roll passes.
 */
using com.beltelor.LORVARELLib.Components.Interfaces;
using AdvancedInspector;
using UnityEngine;

[AdvancedInspector(true)]
public class RandomToggle : MonoBehaviour, IMB_OnEnable {
  [Help(HelpType.Info, "Probability to keep object enabled, 0 - always disabled, 1 always enabled")]
  [Range(0, 1)]
  public float randomProbability = 0.5f;

  public void OnEnable() {
    // Random.value lies between 0 and 1, so a probability of 0.3 keeps the object active about 30%
    // of the time.
    if (Random.value > randomProbability)
      gameObject.SetActive(false);
  }
}
