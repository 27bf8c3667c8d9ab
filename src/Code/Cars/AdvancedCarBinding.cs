/*
 * Extends the car binding asset with advanced stats and an unlock star count, both set in the
 * inspector and exposed read-only.
 */
using Assets.Code.Cars.assets;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Utilities;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Cars
{
  public class AdvancedCarBinding : CarBinding
  {
    [SerializeField] CarAdvancedStats _stats;
    public CarAdvancedStats stats => _stats;

    [SerializeField]
    int _unlockStars;
    public int unlockStars => _unlockStars;
  }
}
