/*
 * Each shake call writes the configured duration and strength into the custom shake fields of
 * every level enumerated from PlayScreen.instance.
 */
using Assets.Code.Screens;
using UnityEngine;

namespace Assets.Code.Utils {
  public class CameraShake : MonoBehaviour {
    [SerializeField] float duration = 0.5f;
    [SerializeField] float strength = 0.2f;

    public void shake() {
      foreach (var level in PlayScreen.instance) {
        level.customShakeSeconds = duration;
        level.customShakeMagnitude = strength;
      }
    }
  }
}
