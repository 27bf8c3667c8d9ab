// The game's monster health: the health points that a monster starts with, which its health bar shows.
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Textures.AlienBlue.test_scripts {
  public class MonsterHealth : MonoBehaviour, IMB_Awake {
    [SerializeField] int _startingHp = 3;
    public readonly IRxRef<int> hp = RxRef.a(0);
    public void Awake() => hp.value = _startingHp;
  }
}
