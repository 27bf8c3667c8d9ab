/*
 * Base toggle visuals. setEnabled shows whenEnabled and hides whenDisabled, or the reverse, and
 * skips either one if it is unassigned. Subclasses may override it. uiClick exposes this object's
 * UI clicks so subclasses can subscribe to them.
 */
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code.Screens.Bindings {
  public class ToggleBinding : MonoBehaviour {
    [Header("Optional")] public GameObject whenEnabled;
    [Header("Optional")] public GameObject whenDisabled;
    public virtual void setEnabled(bool enabled) {
      if (whenEnabled) {
        whenEnabled.SetActive(enabled);
      }
      if (whenDisabled) {
        whenDisabled.SetActive(!enabled);
      }
    }

    public IObservable<Unit> uiClick => gameObject.uiClick();
  }
}
