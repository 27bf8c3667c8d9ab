/*
 * Spins a transform about its Z axis while the left pointer button is held on it, easing the speed
 * up and back down rather than starting or stopping at once.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using com.beltelor.LORVARELLib.Components.Interfaces;

namespace Assets.Code.Utils {
  public class UIRotation : MonoBehaviour, IMB_Awake, IPointerDownHandler, IPointerUpHandler {
    public float maxRotationSpeed;
    public float rampUpSpeed;
    [Header("Optional, default to this.transform")]
    public Transform target;
    public bool rotate;

    float currentRotationSpeed;

    public void Awake() {
      if (!target) target = transform;
    }

    public void OnPointerDown(PointerEventData eventData) {
      if (eventData.button != PointerEventData.InputButton.Left) return;
      rotate = true;
    }

    public void OnPointerUp(PointerEventData eventData) {
      if (eventData.button != PointerEventData.InputButton.Left) return;
      rotate = false;
    }

    public void Update() {
      // Speed is in turns per second and changes by at most rampUpSpeed per second; with max 2 and
      // ramp 4 it reaches 2 turns (720 degrees) per second after 0.5 s.
      currentRotationSpeed = Mathf.MoveTowards(currentRotationSpeed, rotate ? maxRotationSpeed : 0f, Time.deltaTime * rampUpSpeed);
      target.Rotate(Vector3.forward, currentRotationSpeed * 360 * Time.deltaTime);
    }
  }
}
