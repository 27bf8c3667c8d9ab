using com.tinylabproductions.TLPLib.Data;
using com.tinylabproductions.TLPLib.Functional;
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
