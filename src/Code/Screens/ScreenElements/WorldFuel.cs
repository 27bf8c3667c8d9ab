/*
 * Shows fuel on a block bar and a refill button while fuel is below maximum, updating both on each
 * currentFuel value for this GameObject's lifetime.
 */
using Assets.Code.Models;
using com.beltelor.LORVARELLib.Reactive;
using JetBrains.Annotations;
using Assets.modules.legacy_block_bar;
using UnityEngine;

namespace Assets.Code.Screens.ScreenElements {
  public class WorldFuel : MonoBehaviour, IAdvancedScreenElement {
    [SerializeField, NotNull] BlockBar bar;
    [SerializeField, NotNull] GameObject refillButton;
    public void initAdvanced(AdvancedGameModel model) {
      bar.maxActions = (uint) model.maxFuel;
      model.currentFuel.subscribe(gameObject, f => {
        bar.activeActions = f;
        // With maxFuel 5, fuel 3 shows the button and fuel 5 hides it.
        refillButton.SetActive(f < model.maxFuel);
      });
    }
  }
}
