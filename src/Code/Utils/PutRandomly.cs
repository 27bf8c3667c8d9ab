/*
 * At Start, it scatters count random prefab instances as children across the parallelogram spanned
 * from corner toward forward and side, with random scale and random horizontal flip. A fixed seed
 * makes the layout repeatable.
 */
using UnityEngine;

namespace Assets.Code.Utils {
  public class PutRandomly : MonoBehaviour {
    public bool useFixedSeed;
    public int fixedSeed;

    public GameObject[] prefabs;
    public Transform corner;
    public Transform forward;
    public Transform side;
    public int count;

    public Vector3 scaleFrom = Vector3.one;
    public Vector3 scaleTo = Vector3.one;
    public float forwardScaleFactor = 0f;

    internal void Start() {
      // Nothing is placed without prefabs or without all three reference points.
      if (prefabs == null || prefabs.Length == 0) return;
      if (corner == null || forward == null || side == null) return;

      run();
    }

    private void run() {
      var state = Random.state;
      if (useFixedSeed) {
        Random.InitState(fixedSeed);
      }

      for (var i = 0; i < count; i++) {
        var idx = Random.Range(0, prefabs.Length);
        var prefab = prefabs[idx];

        var prevState = Random.state;
        // Random calls made while an instance is created run on the saved outer state, so they
        // don't shift the placement sequence; the outer state is restored at the end, unaffected
        // by the placement draws.
        Random.state = state;
        var instance = Object.Instantiate(prefab);
        state = Random.state;
        Random.state = prevState;

        instance.transform.parent = transform;

        var forwardProgress = Random.value;
        // Example: corner (0,0), forward (10,0), side (0,4) with draws 0.5 and 0.25 gives (5,1).
        instance.transform.position =
            (forward.position - corner.position) * forwardProgress
          + (side.position - corner.position) * Random.value
          + corner.position;

        var currentScale = Vector3.Lerp(scaleFrom, scaleTo, Random.value);
        // With forwardScaleFactor 1, an instance at the forward edge is twice the size of one at
        // the corner.
        currentScale *= 1f + forwardScaleFactor * forwardProgress;
        if (Random.value < 0.5f) currentScale.x = -currentScale.x;

        instance.transform.localScale = currentScale;
      }

      Random.state = state;
    }
  }
}
