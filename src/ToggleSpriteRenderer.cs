/*
 * Flips the sprite horizontally or vertically on request. When randomFlip is True, it also flips X
 * with an even chance each time it is enabled.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class ToggleSpriteRenderer : MonoBehaviour {
  public enum RandomFlip {
    True,
    False
  }

  public RandomFlip randomFlip = RandomFlip.False;

  private SpriteRenderer sprite;

  internal void Awake() {
    sprite = gameObject.GetComponent<SpriteRenderer>();
  }

  private void OnEnable() {
    // Random.Range(0, 2) returns 0 or 1. Because this toggles rather than sets, flips from
    // repeated enables build on each other.
    if (randomFlip == RandomFlip.True)
      if (Random.Range(0, 2) == 1)
        ToggleX();
  }

  public void ToggleX() {
    if (sprite.flipX) sprite.flipX = false;
    else sprite.flipX = true;
  }

  public void ToggleY() {
    if (sprite.flipY) sprite.flipY = false;
    else sprite.flipY = true;
  }
}
