/*
 * Each time it is enabled, schedules one flip of gameObj's active state after a random delay.
 */
using AdvancedInspector;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Concurrent;
using UnityEngine;
using Debug = UnityEngine.Debug;

[AdvancedInspector(true)]
public class RandomToggleObject : MonoBehaviour, IMB_OnEnable {
  [Help(HelpType.Info, "Random time between 0 and this value")]
  public float duringTime = 1;

  public GameObject gameObj;

  public void OnEnable() {
    // With duringTime 1, the flip lands somewhere between 0 and 1 time units after enabling.
    gameObject.WithDelayFixedUpdate(Random.Range(0, duringTime), toggle);
  }

  void toggle() {
    gameObj.SetActive(!gameObj.activeSelf);
  }
}
