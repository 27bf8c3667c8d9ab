/*
 * At Start, reads this object's terrain material and forces it onto every terrain in the terrains
 * array through ForceMaterial.
 */
using com.beltelor.LORVARELLib.Components.Interfaces;
using UnityEngine;

namespace Assets.MiniScripts.MadMax {
	[RequireComponent(typeof(Ferr2DT_PathTerrain))]
	class ChangeOtherFerrMaterials : MonoBehaviour, IMB_Start {
		[SerializeField] Ferr2DT_PathTerrain[] terrains;

		public void Start() {
			var material = GetComponent<Ferr2DT_PathTerrain>().TerrainMaterial;
			foreach (var terrain in terrains) {
				terrain.ForceMaterial(material);
			}
		}
	}
}
