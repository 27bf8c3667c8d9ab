/*
 * Turns the object to face the main camera every frame, then replaces each locked local Euler axis
 * with the fixed angle from lockRotation.
 */
using Assets.Code.Screens;
using com.beltelor.LORVARELLib.Components.Interfaces;
using UnityEngine;

namespace Assets.MiniScripts.Util {
	class Billboard: MonoBehaviour, IMB_Update, IMB_Start {
		[SerializeField]
		Vector3 lockRotation;
		[SerializeField]
		bool lockX;
		[SerializeField]
		bool lockY;
		[SerializeField]
		bool lockZ;
		
		Camera mainCamera;

		public void Start() {
			// The camera is only looked up once the play screen reports a level init, so Update
			// does nothing before that.
			PlayScreen.onPlayScreenInitialized((PlayScreen.Init.LevelInit _) => { mainCamera = Camera.main; });
		}

		public void Update() {
			if (mainCamera == null) return;

			transform.LookAt(mainCamera.transform.position, Vector3.up);
			transform.localRotation =
				Quaternion.Euler(
					lockX == true ? lockRotation.x : transform.localRotation.eulerAngles.x,
					lockY == true ? lockRotation.y : transform.localRotation.eulerAngles.y,
					lockZ == true ? lockRotation.z : transform.localRotation.eulerAngles.z
				);
		}
	}
}
