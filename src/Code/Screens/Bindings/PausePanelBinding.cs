/*
 * Holds references for a pause panel: click forwarders for home, restart and resume, an optional
 * close forwarder wrapped in a serializable option subclass, a tint image and the panel transform.
 */
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.unity_serialization;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens.Bindings {
  public class PausePanelBinding : MonoBehaviour {
    public UIClickForwarder home, restart, resume;
    [System.Serializable] public class UIClickOption : UnityOption<UIClickForwarder> { }
    public UIClickOption close;
    public Image tint;
    public Transform panel;
  }
}
