// Stand-in for the Destructible2D plug-in (Destructible2D): a destructible sprite; nothing here breaks it, so it never splits.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Destructible2D {
  public class D2dDestructible : MonoBehaviour {
    public UnityEvent<List<D2dDestructible>> OnEndSplit = new UnityEvent<List<D2dDestructible>>();
  }
}
