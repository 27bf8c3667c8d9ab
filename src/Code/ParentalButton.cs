/*
 * Holds a reference to a button's text label so other code can set it.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace Assets.Code {
  public class ParentalButton : MonoBehaviour {
    public Text label;
  }
}
