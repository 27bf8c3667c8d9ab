// The game's train: a car pulling wagons, onto which level events place objects.
using DG.Tweening;
using UnityEngine;

namespace Assets.Code.Cars {
  public class TrainCar : Car {
    [SerializeField] Rigidbody2D[] _wagons = new Rigidbody2D[0];

    // Puts the object on the train (place 0) or a wagon (1..n), sliding it to offset over tweenTime seconds.
    public void placeToTrain(GameObject objectToPlace, Vector3 offset, float tweenTime, int place) {
      var target = place == 0 ? body.transform : place <= _wagons.Length ? _wagons[place - 1].transform : null;
      if (!target) {
        Debug.LogError($"Train has no place {place}", this);
        return;
      }
      var t = objectToPlace.transform;
      t.SetParent(target, true);
      if (tweenTime > 0) t.DOLocalMove(offset, tweenTime);
      else t.localPosition = offset;
    }
  }
}
