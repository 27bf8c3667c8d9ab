// The game's train colours: the materials a train's car sprites give to each kind of wagon part.
using com.beltelor.LORVARELLib.unity_serialization;
using UnityEngine;

namespace Assets.Code.Cars {
  public class TrainColorsBinding : MonoBehaviour {
    public Material bigRoof, box, door, frame, halfWall, smallRoof, trunk, wheelProtection, wheels;
    public UnityOptionGameObject firstWagonBodySpritesPrefab = new UnityOptionGameObject();
  }
}
