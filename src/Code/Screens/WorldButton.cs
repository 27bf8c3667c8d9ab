// The game's world select button: the world's number, name and first car, locked or not.
using Assets.Code.Cars.Customizable;
using Assets.Code.Models;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens {
  public class WorldButton : MonoBehaviour {
    [SerializeField] UIClickForwarder _click;
    [SerializeField] Text _number, _title;
    [SerializeField] Image _icon;
    [SerializeField] GameObject _locked;
    [SerializeField] Transform _innerElement;

    public class Init {
      public readonly IObservable<Unit> onClick;
      // Sets the lock as the world is now; world select calls it each time it is shown.
      public readonly System.Action updateLocked;

      public Init(WorldButton backing, WorldModel world, int number, CarMaterialFactory carMaterialFactory) {
        if (backing._number) backing._number.text = number.ToString();
        if (backing._title) backing._title.text = world.name;
        if (backing._icon && world.binding.playIcon) backing._icon.sprite = world.binding.playIcon;
        updateLocked = () => { if (backing._locked) backing._locked.SetActive(!(world.isUnlocked || world.isUnlockedTimed)); };
        updateLocked();
        onClick = backing._click.onClick;
        if (backing._innerElement) createWorldBounceAnimation(backing._innerElement);
      }

      // A gentle endless bounce of the button's inner element.
      public static Tweener createWorldBounceAnimation(Transform innerElement) =>
        innerElement.DOScale(innerElement.localScale * 1.05f, 0.6f).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);
    }
  }
}
