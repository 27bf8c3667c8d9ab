// The game's fuel refill panel on the level map: refill for free, buy a refill or watch a video.
using UnityEngine;

namespace Assets.Code.Screens.Bindings {
  public class GasRefillPanelBinding : MonoBehaviour {
    public GameObject closeButton, freeRefill, buyRefill, watchVideo;

    public void show() => gameObject.SetActive(true);
    public void hide() => gameObject.SetActive(false);
  }
}
