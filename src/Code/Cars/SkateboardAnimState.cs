/*
 * Ten named animation states, declared in order from Idle to StandingUp.
 */
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;

namespace Assets.Code.Cars {
  public enum SkateboardAnimState {
    Idle,
    Riding,
    Kicking,
    Railing,
    Jumping,
    Falling,
    Trick,
    AfterHitSway,
    KnockedDown,
    StandingUp
  }
}
