// Stand-in for the GreedyGame ad SDK (GreedyGameUnity): an in-game ad surface; with no ad texture it gives way on Start.
using System.Collections.Generic;
using UnityEngine;

namespace GreedyGameUnity {
  public abstract class GreedyGameNativeAd : MonoBehaviour {
    [SerializeField] protected bool shouldLog;

    public abstract IList<Texture2D> textureSource { get; }

    void Start() {
      var textures = textureSource;
      if (textures == null || textures.Count == 0) onNoTexture();
      else {
        var r = GetComponent<Renderer>();
        if (r != null) r.material.mainTexture = textures[0];
      }
    }

    protected virtual void onNoTexture() {
      if (shouldLog) log("No texture, disabling game object");
      gameObject.SetActive(false);
    }

    protected void log(string message) => Debug.Log($"[GreedyGameNativeAd] {name}: {message}");
  }
}
