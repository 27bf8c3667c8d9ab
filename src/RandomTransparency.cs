/*
 * On Awake, gives the sprite a random alpha between randomFrom and randomTo while keeping its RGB.
 * If there is no SpriteRenderer, it logs a warning instead.
 */
using com.beltelor.LORVARELLib.Components.Interfaces;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class RandomTransparency : MonoBehaviour, IMB_Awake {
  private SpriteRenderer sprite;

  public float randomFrom = 0;
  public float randomTo = 1;

  public void Awake() {
    sprite = gameObject.GetComponent<SpriteRenderer>();

    if (sprite)
      sprite.color = new Vector4(sprite.color.r, sprite.color.g, sprite.color.b,
        Random.Range(randomFrom, randomTo));
    else
      Debug.LogWarning("This object " + gameObject.name + " has no Sprite Renderer");
  }
}
