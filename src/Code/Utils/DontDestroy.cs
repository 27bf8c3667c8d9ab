/*
 * Keeps its game object alive across scene loads by marking it in Awake.
 */
using UnityEngine;

namespace Assets.Code.Utils {
  class DontDestroy : MonoBehaviour {
    internal void Awake() {
      DontDestroyOnLoad(this);
    }
  }
}
