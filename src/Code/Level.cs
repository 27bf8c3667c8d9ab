/*
 * Sets up a level scene: layers and rotations of the terrain, revive points, camera bounds and
 * finish options, and a static lookup for the current Level. The level can stay inactive from
 * Start until afterInit is called. Start normalizes every terrain and then fires onLevelStart.
 * Revive points come from an optional path, converted to world space and ordered left to right.
 * onObjectValidate reports the errors the path-progress validator finds in that path.
 */
using System;
using System.Linq;
using System.Collections.Immutable;
using com.beltelor.LORVARELLib.Reactive;
using AdvancedInspector;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Utilities;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.unity_serialization;
using JetBrains.Annotations;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;
using Assets.Code;
using System.Collections.Generic;
using Assets.modules.module_sounds;
using UnityEngine;
using unity_setting_handles;
using Object = UnityEngine.Object;

namespace Assets.Code {
	[AdvancedInspector(true)]
	public class Level : MonoBehaviour, IMB_Awake, IMB_OnDrawGizmosSelected, IMB_OnDestroy, OnObjectValidate {
		[FormerlySerializedAs("worldBindingLp"), NotNull, SerializeField] private WorldBindingLevelPart _worldBindingLp;
		[SerializeField, NotNull] private UnityOptionFerr2DPath _revivePoints;
		[FormerlySerializedAs("bottomLineZ")]
		public float bottomLineY;
		
		public bool useFinishDelay;
		[Inspect(nameof(useFinishDelayProp))]
		public float finishDelaySeconds = 0.5f;
		/// <summary>
		/// Read by the Inspect attribute, so finishDelaySeconds is shown only while useFinishDelay
		/// is on.
		/// </summary>
		bool useFinishDelayProp => useFinishDelay;
		public bool playLevelFinishSound = true;
		
		public UnityOptionCameraTracker cameraTracker;

		[SerializeField, System.ComponentModel.Description("Disables Level gameObject until PlayScreen initialization finishes. This object should be the only root object.")]
		bool disableWhileLoading = false;
		
		[Serializable]
		public class UnityOptionCameraTracker : UnityOption<CameraTrackerBoundaries> {}
		
		[Serializable]
		public class UnityOptionFerr2DPath : UnityOption<Ferr2D_Path> {}
		
		[System.Serializable]
		public struct CameraTrackerBoundaries
		{
			public float yMin;
			public float yMax;
			public float yOffset;
			public float xOffset; 
		}
		
		[JetBrains.Annotations.UsedImplicitly]
		public void Awake() {
			// Start switches the object off: an object switched off here never reaches Start, so
			// the level would never signal its start.
		}

		private static Level _instance;

		/// <summary>
		/// With no path the result is empty; otherwise each error from ValidatedInput.create
		/// becomes one ErrorMsg.
		/// </summary>
		public IEnumerable<ErrorMsg> onObjectValidate(Object containingComponent) =>
			_revivePoints.value.SelectMany(
				points => CarPathProgressManager.ValidatedInput.create(points.pathVerts.ToImmutableArray()).leftValue,
				(points, err) => new ErrorMsg(err)
			).asEnum();

		public WorldBindingLevelPart worldBindingLp => _worldBindingLp;

		public Option<ImmutableArray<Vector2>> getRevivePoints =>
			_revivePoints.value.map(path => {
				// Moves local path vertices into world space and drops z.
				var points = path.pathVerts.Select(v => (Vector2) path.transform.TransformPoint(v)).ToArray();

				// Puts the leftmost point first, for example x values 10, 5, 0 become 0, 5, 10; an
				// empty path is returned as an empty array.
				if (points.Length > 0 && points[0].x > points[points.Length - 1].x) {
					return points.Reverse().ToImmutableArray();
				}
				else {
					return points.ToImmutableArray();
				}
			});

		public static Level instance {
			get {
				// Unity's bool conversion is false for destroyed objects too, so a dead cached
				// Level triggers a new search.
				if (!_instance) {
					_instance = FindObjectOfType<Level>();
					if (Log.d.isDebug()) Log.d.debug($"Level instance is null or dead, tried to resolve, result={_instance}");
				}
				// Logs the error but still returns null.
				if (!_instance) Log.d.error("Can't find level instance!");
				return _instance;
			}
		}

		public static event Act<Level> onLevelStart;

		void Start() {
			foreach (var terrain in SceneManager.GetActiveScene().findObjectsOfTypeAll<Ferr2DT_PathTerrain>()) {
				// Terrain left on the Default layer is moved to Terrain.
				if (terrain.gameObject.layer == (int) Layers.Default)
					terrain.gameObject.layer = (int) Layers.Terrain;
					
				if (!terrain.createCollider)
					continue;

				var rot = terrain.transform.localRotation.eulerAngles;
				// Terrains that make colliders keep only their z rotation, for example (0, 10, 30)
				// becomes (0, 0, 30).
				if (rot.x != 0 || rot.y != 0) {
					if (Log.d.isInfo()) Log.d.info($"Bad terrain rotation: {terrain.name}, x={rot.x} y={rot.y}");
					terrain.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, rot.z));
				}
			}
			
			// Paired with afterInit, which turns the object back on.
			if (disableWhileLoading) gameObject.SetActive(false);
			// Fires after the terrain pass, so listeners see the corrected layers and rotations.
			onLevelStart?.Invoke(this);
		}

		public void OnDrawGizmosSelected()
		{
			foreach (var trackerBoundarie in cameraTracker.value)
			{
				// The blue lines sit inside the green bounds by yOffset, for example yMin 0, yMax
				// 10, offset 2 gives 2 and 8.
				var yMin = trackerBoundarie.yMin + trackerBoundarie.yOffset;
				var yMax = trackerBoundarie.yMax - trackerBoundarie.yOffset;

				Debug.DrawLine(new Vector3(-5000, trackerBoundarie.yMin, 0), new Vector3(5000, trackerBoundarie.yMin, 0), Color.green);
				Debug.DrawLine(new Vector3(-5000, trackerBoundarie.yMax, 0), new Vector3(5000, trackerBoundarie.yMax, 0), Color.green);
				Debug.DrawLine(new Vector3(-5000, yMin, 0), new Vector3(5000, yMin, 0), Color.blue);
				Debug.DrawLine(new Vector3(-5000, yMax, 0), new Vector3(5000, yMax, 0), Color.blue);
			}
		}

		public void OnDestroy() {
			// Only clears the cache if it still points at this Level.
			if (_instance == this) _instance = null;
		}

		public void afterInit() {
			if (disableWhileLoading) gameObject.SetActive(true);
		}
	}
}
