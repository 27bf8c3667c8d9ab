/*
 * Every frame, copies the full colour of a chosen SpriteRenderer, alpha included, onto the
 * skeleton of this object's SkeletonRenderer. This makes the Spine animation follow that sprite's
 * tints and fades.
 */
using JetBrains.Annotations;
using com.beltelor.LORVARELLib.Components.Interfaces;
using Spine.Unity;
using UnityEngine;

[RequireComponent(typeof(SkeletonRenderer))]
public class SpineSpriteColor : MonoBehaviour, IMB_Update, IMB_Awake {
  [NotNull, SerializeField]
  private SpriteRenderer spriteToGetColorFrom;

  private SkeletonRenderer skeletonRenderer;

  public void Awake() {
    // Cached once here, because RequireComponent guarantees the renderer is present.
    skeletonRenderer = GetComponent<SkeletonRenderer>();
  }

  public void Update() {
    skeletonRenderer.skeleton.SetColor(spriteToGetColorFrom.color);
  }
}
