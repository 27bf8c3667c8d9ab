/*
 * Every frame, copies only the alpha of this object's SpriteRenderer onto each sprite in the
 * array, leaving their RGB untouched.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class SpriteAToOtherSprites : MonoBehaviour {
  public SpriteRenderer[] sprites;
  private SpriteRenderer sprRend;

  private void Awake() {
    sprRend = gameObject.GetComponent<SpriteRenderer>();
  }

  private void Update() {
    foreach (var spr in sprites) {
      // Color is a struct, so it is read, edited and then assigned back.
      var tempColor = spr.color;
      tempColor.a = sprRend.color.a;
      spr.color = tempColor;
    }
  }
}
