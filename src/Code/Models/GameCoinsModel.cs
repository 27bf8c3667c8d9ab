// The game's coins and free boxes: a saved balance and the balance the counters show, which catches up.
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Reactive;

namespace Assets.Code.Models {
  public class GameCoinsModel {
    readonly PrefVal<int> saved = PrefVal.player.integer("game-coins", 0);
    readonly IRxRef<int> view;
    public readonly IRxVal<bool> rewardedAdAvailable;

    public GameCoinsModel(IRxVal<bool> rewardedAdAvailable) {
      this.rewardedAdAvailable = rewardedAdAvailable;
      view = RxRef.a(saved.value);
    }

    // The shown balance.
    public IRxVal<int> rx => view;
    public int savedCoins { get => saved.value; set => saved.value = value; }
    public int viewCoins { get => view.value; set => view.value = value; }

    // Both balances at once; a spend or a gain shows at once too.
    public int coins {
      get => saved.value;
      set {
        view.value += value - saved.value;
        saved.value = value;
      }
    }
  }

  public class GameFreeBoxesModel {
    readonly PrefVal<int> saved = PrefVal.player.integer("game-free-boxes", 0);
    readonly IRxRef<int> view;

    public GameFreeBoxesModel() { view = RxRef.a(saved.value); }

    public IRxVal<int> rxBoxes => view;
    public int savedBoxes { get => saved.value; set => saved.value = value; }
    public int viewBoxes { get => view.value; set => view.value = value; }
    public bool isFreeBoxAvailable => saved.value > 0;

    public int boxes {
      get => saved.value;
      set {
        view.value += value - saved.value;
        saved.value = value;
      }
    }
  }
}
