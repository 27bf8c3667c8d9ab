using System.Runtime.CompilerServices;
using com.tinylabproductions.TLPLib.Extensions;
using UnityEngine;

namespace Assets.Code.Advanced {
  public class AchievementStar : MonoBehaviour {

  }
}
