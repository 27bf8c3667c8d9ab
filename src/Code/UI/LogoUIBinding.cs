using com.beltelor.TLPLib.Components.Interfaces;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.UI {
  public class LogoUIBinding : MonoBehaviour {
    // @formatter:off
    public Vector2 playButtonOffset = new Vector2(0, -150);
    // @formatter:on
  }
}
