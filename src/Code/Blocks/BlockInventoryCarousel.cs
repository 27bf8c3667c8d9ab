/*
 * Narrows the library carousel to hold block inventory slot views.
 */
using com.beltelor.LORVARELLib.Components.ui;

namespace Assets.Code.Blocks {
  public class BlockInventoryCarousel : Carousel<BlockInventorySlot> {
  }
}
