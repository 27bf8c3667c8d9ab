/*
 * On enable, activates one randomly chosen entry of the objects array and deactivates all the
 * others. RemoveElement drops an entry by GameObject name, so later picks can no longer choose it.
 */
using System.Linq;
using com.beltelor.LORVARELLib.Components.Interfaces;
using UnityEngine;

public class RandomSelectObject : MonoBehaviour, IMB_OnEnable {
  public GameObject[] objects;

  public void OnEnable() {
    // The integer Random.Range excludes its upper bound, so three objects give index 0, 1 or 2.
    if (objects != null)
      EnableOnlyOne(Random.Range(0, objects.Length));
  }

  public void EnableOnlyOne(int index) {
    for (var i = 0; i < objects.Length; i++)
      objects[i]?.SetActive(i == index);
  }

  public void RemoveElement(string name) {
    var index = FindIndex(name);

    // 99999 is FindIndex's not-found result, not a real index.
    if (index == 99999) {
      Debug.LogError("No name was found on game object(Random Select Object): "
                     + gameObject.name);
      
      return;
    }
    
    var objectsList = objects.ToList();
    objectsList.RemoveAt(index);
    objects = objectsList.ToArray();
  }

  /// <summary>
  /// Returns the position of the first object whose name matches.
  /// </summary>
  private int FindIndex(string name) {
    var counter = 0;
    foreach (var o in objects) {
      if (o.name == name)
        return counter;
      
      counter++;
    }

    return 99999;
  }
}
