/*
 * Lists the game objects for the untransformed and transformed looks.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Transformers
{
  public class TransformingSprite : MonoBehaviour
  {
    [NotNull] public GameObject[] untransformedGOs;
    [NotNull] public GameObject[] transformedGOs;
  }
}
