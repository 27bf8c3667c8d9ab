/*
 * An empty MonoBehaviour component with no fields or logic of its own.
 */
using System.Runtime.CompilerServices;
using com.beltelor.LORVARELLib.Extensions;
using UnityEngine;

namespace Assets.Code.Advanced {
  public class AchievementStar : MonoBehaviour {

  }
}
