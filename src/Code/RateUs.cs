// The game's rate-us prompt: after the configured time it asks once whether the player wants to rate the game.
using Assets.Code.Configuration;
using Assets.Code.Screens.Factories;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;

namespace Assets.Code {
  public class RateUs : MonoBehaviour {
    [SerializeField] string _question = "Do you like the game? Please rate it!", _rate = "Rate", _later = "Later";

    readonly PrefVal<bool> rated = PrefVal.player.boolean("rate-us-rated", false);
    Option<RateUsData> data = Option<RateUsData>.None;
    Option<LazyVal<DialogFactory>> dialogs = Option<LazyVal<DialogFactory>>.None;
    float startTime;
    bool asking, pending;

    public void init() => startTime = Time.realtimeSinceStartup;

    public void init(Future<LORVARELConfig> config, GameConfigCommon commonConfig, LazyVal<DialogFactory> dialogFactory) {
      data = F.some(commonConfig.rateUs);
      dialogs = F.some(dialogFactory);
    }

    bool timeHasCome => data.exists(d => Time.realtimeSinceStartup - startTime >= d.delayTime.seconds);

    // Asks on the next frame unless already rated or asking, and, unless forced, only once the
    // delay has passed since the start or the last answer.
    public void show(bool force) {
      if (asking || pending || dialogs.isNone || (!force && (rated.value || !timeHasCome))) return;
      pending = true;
      ASync.NextFrame(() => {
        if (!pending) return;
        pending = false;
        asking = true;
        dialogs.__unsafeGetValue.strict.createQuestion(_question, _rate, _later).onComplete(yes => {
          asking = false;
          startTime = Time.realtimeSinceStartup;
          if (yes) rated.value = true;
        });
      });
    }

    // Drops a question that has not opened yet.
    public void hide() => pending = false;
  }
}
