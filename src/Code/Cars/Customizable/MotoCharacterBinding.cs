/*
 * Gives read-only access to six rider transforms assigned in the inspector: head, body, and the
 * upper and lower arm and leg. All six are marked NotNull, so each is expected to be set.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Cars.Customizable {
  public class MotoCharacterBinding : MonoBehaviour {
    [SerializeField, NotNull] Transform _head;
    public Transform head { get { return _head; } }

    [SerializeField, NotNull] Transform _upperLeg;
    public Transform upperLeg { get { return _upperLeg; } }

    [SerializeField, NotNull] Transform _lowerLeg;
    public Transform lowerLeg { get { return _lowerLeg; } }

    [SerializeField, NotNull] Transform _upperArm;
    public Transform upperArm { get { return _upperArm; } }

    [SerializeField, NotNull] Transform _lowerArm;
    public Transform lowerArm { get { return _lowerArm; } }

    [SerializeField, NotNull] Transform _body;
    public Transform body { get { return _body; } }
  }
}
