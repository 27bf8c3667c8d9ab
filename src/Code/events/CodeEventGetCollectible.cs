/*
 * Changes the play screen's counter for the chosen collectible by valueToAdd. The counter is
 * looked up only after the play screen has been initialized.
 */
using Assets.Code.Models;
using static Assets.Code.Screens.PlayScreen;
using static Assets.Code.Screens.PlayScreen.Init;
using Assets.modules.code_events.Events;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code.events {
  [AddComponentMenu("")]
  public class CodeEventGetCollectible : CodeEvent, IMB_Awake {
    [SerializeField] private Collectible collectible;
    [SerializeField] private int valueToAdd;
    private IRxRef<uint> countable;
    public void Awake() {
      Screens.PlayScreen.onPlayScreenInitialized(playScreen => countable = playScreen.getCollectable( collectible ));
    }
    public override void onEvent() {
      // The sum is done in int so that a negative valueToAdd can be clamped: a count of 3 with -5
      // stores 0 instead of wrapping the uint.
      var sum = (int)countable.value +valueToAdd;
      countable.value =(uint)( sum > 0?sum:0);
    }
  }
}
