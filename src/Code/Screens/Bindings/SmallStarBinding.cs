/*
 * Shows exactly one of two objects: activeGO when active is true, inactiveGO otherwise.
 */
using UnityEngine;

namespace Assets.Code.Screens.Bindings {
  public class SmallStarBinding : MonoBehaviour {
    public GameObject activeGO;
    public GameObject inactiveGO;

    public void setActive(bool active) {
      activeGO.SetActive(active);
      inactiveGO.SetActive(!active);
    }
  }
}
