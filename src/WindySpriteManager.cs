/*
 * Pushes the inspector's wind settings into the shared windy material every frame, so every object
 * drawn with that material gets the same values.
 */
using UnityEngine;

namespace Assets {
  public class WindySpriteManager : MonoBehaviour {
    /// <summary>
    /// Set in Awake; if several managers exist, whichever wakes last is the one stored.
    /// </summary>
    public static WindySpriteManager instance;

    public float speed = 3.0f;
    public float constantStrength = 0.0f;
    public float sideWave = 1.0f;
    public float amplitude = 1.0f;
    public Vector3 windDirection = new Vector3(1.0f, 0f, 0f);

    private int idSpeed;
    private int idConstantStrength;
    private int idSideWave;
    private int idAmplitude;
    private int idWindDirection;

    internal void Awake() {
      instance = this;
      // The property IDs are looked up once here so that Update avoids string lookups each frame.
      // These names must match the property names used by the Sprites/Windy shader.
      idSpeed = Shader.PropertyToID("_speed");
      idConstantStrength = Shader.PropertyToID("_constantStrength");
      idSideWave = Shader.PropertyToID("_sideWave");
      idAmplitude = Shader.PropertyToID("_amplitude");
      idWindDirection = Shader.PropertyToID("_windDirection");
    }

    internal void Update() {
      var material = WindySpriteHelper.getDefaultMaterial();
      material.SetFloat(idSpeed, speed);
      material.SetFloat(idConstantStrength, constantStrength);
      material.SetFloat(idSideWave, sideWave);
      material.SetFloat(idAmplitude, amplitude);
      material.SetVector(idWindDirection, windDirection);
    }
  }
}
