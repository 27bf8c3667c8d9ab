/*
 * Resource reference type that points at a CarAssetsSO asset.
 */
using com.beltelor.LORVARELLib.ResourceReference;

namespace Assets.Code.Cars.assets {
  public class CarAssetsReference : ResourceReference<CarAssetsSO> { }
}
