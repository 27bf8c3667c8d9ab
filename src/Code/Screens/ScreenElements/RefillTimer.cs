/*
 * Shows the time until the next fuel refill, updated once a second after the advanced model is
 * given, and blanks the text when fuel is full.
 */
using System;
using com.beltelor.LORVARELLib.Components.Interfaces;
using UnityEngine;
using UnityEngine.UI;
using com.beltelor.LORVARELLib.Concurrent;

#pragma warning disable 649
namespace Assets.Code.Screens.ScreenElements {
  class RefillTimer : MonoBehaviour, IMB_Start, IMB_OnEnable, IAdvancedScreenElement {

    public String prefix;
    public Text timer;

    Models.AdvancedGameModel model;

    public void Start() {
      timer.text = "";
    }

    public void OnEnable() {
      // The callback returns true each time, so ticking goes on while this behaviour runs.
      ASync.EveryXSeconds(1, this, () => {
        tick();
        return true;
      });
    }

    public void initAdvanced(Models.AdvancedGameModel model) {
      this.model = model;
    }

    void tick() {
      // Until initAdvanced supplies a model, ticks do nothing.
      if (model == null) return;
      if (model.currentFuel.value < model.maxFuel) {
        timer.gameObject.SetActive(true);
        var timeleft = model.timeTillRefill();
        // Seconds are padded to two digits, so 4 minutes 7 seconds shows as prefix plus "4:07".
        timer.text = prefix + string.Format("{0}:{1:D2}", timeleft.Minutes, timeleft.Seconds);
      } else {
        timer.text = "";
      }
    }
  }
}
