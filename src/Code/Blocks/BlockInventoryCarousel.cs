using com.tinylabproductions.TLPLib.Components.ui;

namespace Assets.Code.Blocks {
  public class BlockInventoryCarousel : Carousel<BlockInventorySlot> {
  }
}
