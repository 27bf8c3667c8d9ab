/*
 * Holds an inspector-editable offset for the play button, 150 units below by default, with no
 * behaviour of its own.
 */
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.UI {
  public class LogoUIBinding : MonoBehaviour {
    // @formatter:off
    public Vector2 playButtonOffset = new Vector2(0, -150);
    // @formatter:on
  }
}
