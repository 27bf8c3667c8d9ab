/*
 * Sets the serialized shader on this object's renderer material when ChangeShader is called; Start
 * must have cached the renderer first.
 */
using com.beltelor.LORVARELLib.Components.Interfaces;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.MiniScripts.Util {
	[RequireComponent(typeof(Renderer))]
	class ChangeMaterialShader: MonoBehaviour, IMB_Start {
		[SerializeField, UsedImplicitly]
		Shader shader;

		Renderer rend;

		public void Start() {
			rend = gameObject.GetComponent<Renderer>();
		}

		public void ChangeShader() {
			rend.material.shader = shader;
		}
	}
}
