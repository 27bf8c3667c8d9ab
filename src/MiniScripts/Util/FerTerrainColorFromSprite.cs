/*
 * Copies a SpriteRenderer's colour into the vertex colour of the Ferr2DT_PathTerrain on the same
 * object and rebuilds the terrain. Awake caches the terrain and its starting colour before
 * OnEnable first applies the sprite colour. The update setting decides whether the copy also
 * repeats every frame, every physics step, or only on enable. RestoreColor puts the cached
 * starting colour back.
 */
using com.beltelor.LORVARELLib.Components.Interfaces;
using UnityEngine;

namespace Assets.MiniScripts.Util
{
    [RequireComponent(typeof(Ferr2DT_PathTerrain))]
    class FerTerrainColorFromSprite : MonoBehaviour, IMB_Update, IMB_OnEnable, IMB_Awake, IMB_FixedUpdate
    {
        [SerializeField] UpdateType update;
        [SerializeField] private SpriteRenderer colorFromSprite;
        private Ferr2DT_PathTerrain fer;
        /// <summary>
        /// Read in Awake before any change is applied, so it holds the terrain's own colour for
        /// RestoreColor.
        /// </summary>
        private Color startColor;
        public enum UpdateType { None, FixedUpdate, Update }
        public void Awake() {
            fer = gameObject.GetComponent<Ferr2DT_PathTerrain>();
            startColor = fer.vertexColor;
        }
        public void OnEnable() {
            ChangeColor(colorFromSprite.color);
        }
        public void RestoreColor() {
            ChangeColor(startColor);
        }
        /// <summary>
        /// Every colour change rebuilds the terrain so the new vertex colour reaches its mesh.
        /// </summary>
        private void ChangeColor(Color col) {
            fer.vertexColor = col;
            fer.Build(true);
        }
        string GetRecursiveNameOfGameObject(GameObject go) {
            return go.name + (go.transform.parent ? " <- " + GetRecursiveNameOfGameObject(go.transform.parent.gameObject) : "");
        }
        /// <summary>
        /// With UpdateType.None neither Update nor FixedUpdate copies anything, so the colour
        /// changes only on enable.
        /// </summary>
        public void Update(){
            if(update == UpdateType.Update)
            ChangeColor(colorFromSprite.color);
        }
        public void FixedUpdate() {
            if (update == UpdateType.FixedUpdate)
                ChangeColor(colorFromSprite.color);
        }
    }
}
