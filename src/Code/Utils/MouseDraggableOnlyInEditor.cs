/*
 * Declares a component with no fields or methods.
 */
using UnityEngine;

namespace Assets.Code.Utils {
  class MouseDraggableOnlyInEditor : MonoBehaviour {
  }
}
