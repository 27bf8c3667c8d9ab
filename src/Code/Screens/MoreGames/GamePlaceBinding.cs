/*
 * Binds one promoted-game tile. The nested Init takes the serialized scene references, starts the
 * logo load, sets the name text and ties badge visibility to reactive values. The logo loader and
 * every subscription go into one tracker, so disposing Init releases them all together.
 */
using System;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.dispose;
using com.beltelor.LORVARELLib.unity_serialization;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
namespace Assets.Code.Screens.MoreGames {
  public class GamePlaceBinding : MonoBehaviour {
    [SerializeField] [NotNull] private ImageFromWWW image;
    [SerializeField] [NotNull] private UnityOptionText text;
    [SerializeField] [NotNull] [FormerlySerializedAs("click")] private UIClickForwarder _click;
    [SerializeField] [NotNull] private GameObject newGameBadge;
    [SerializeField] [NotNull] private UnityOptionGameObject installBadge;
    public class Init : IDisposable {
      public readonly ImageFromWWW.Init gameLogo;
      readonly GamePlaceBinding backing;
      /// <summary>
      /// Owns gameLogo and every subscription made in the constructor; Dispose releases them at
      /// once.
      /// </summary>
      readonly DisposableTracker tracker = new DisposableTracker();
      public com.beltelor.LORVARELLib.Reactive.IObservable<com.beltelor.LORVARELLib.Functional.Unit> onClick { get { return backing._click.onClick; } }
      public GameObject gameObject { get { return backing.gameObject; } }
      public Transform transform { get { return backing.transform; } }
      public Init(
        GamePlaceBinding backing, com.beltelor.LORVARELLib.Concurrent.Future<Texture2D> textureFtr,
        string name,
        com.beltelor.LORVARELLib.Reactive.IRxRef<bool> newGameRx,
        com.beltelor.LORVARELLib.Reactive.IRxVal<bool> showInstallBadge
      ) {
        this.backing = backing;
        gameLogo = new ImageFromWWW.Init(backing.image, textureFtr);
        tracker.track(gameLogo);
        // The text reference is optional, and with none assigned the name is not shown.
        foreach (var text in backing.text.value) text.text = name;
        // The new badge shows only while the game is new and not installed: new and not installed
        // shows it, and installed hides it whatever the new flag says.
        com.beltelor.LORVARELLib.Reactive.RxValOps
          .zip(newGameRx, showInstallBadge, (isNew, _showInstallBadge) => isNew && !_showInstallBadge)
          .subscribe(tracker, backing.newGameBadge.SetActive);
        // A tap writes false into newGameRx, which flows through the zip above and hides the new
        // badge.
        onClick.subscribe(tracker, _ => newGameRx.value = false);
        // The install badge is optional, and when it is absent the install state is not
        // subscribed.
        foreach (var go in backing.installBadge.value) {
          showInstallBadge.subscribe(tracker, go.SetActive);
        }
      }
      public void Dispose() {
        tracker.Dispose();
      }
    }
  }
}
