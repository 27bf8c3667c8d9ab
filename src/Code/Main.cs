/*
 * Gathers the main scene's references, such as screens, canvas, cameras, background, menu terrain,
 * audio, shaders, loading cover and game-type data, so other code can reach them through one
 * component. Most are public fields; some are private serialized fields exposed as read-only
 * properties. Awake initializes testing shortcuts, adds a performance test object in the editor,
 * and creates the screenshot tool only when shortcuts are enabled on a desktop or editor build.
 */
using System;
using AdvancedInspector;
using Assets.Code;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using Assets.Code.Screens;
using JetBrains.Annotations;
using Spine;
using Assets.Code.Cars.assets;
using Assets.Code.GameType;
using Assets.Code.Performance;
using Assets.modules.module_sounds;
using Assets.Code.Utils;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Utilities;
using UnityEngine;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;

namespace Assets.Code {
	public class Main : MonoBehaviour, IMB_Awake {
		[NotNull] public Transform gyroBackgroundParent;
		
		[SerializeField, NotNull] GameType.DataForGameTypeReference _gameData;
		/// <summary>
		/// Reads through the reference on each access, so it always reflects the referenced asset.
		/// </summary>
		public GameType.DataForGameType gameData => _gameData.data;
		
		[NotNull] public ScreensBinding screens;
		[NotNull] public RateUs rateUs;
		[NotNull] public RectTransform additionalButtonsPanel;
		[NotNull] public Canvas canvas;
		[NotNull] public Camera canvasCamera;
		[NotNull] public SpriteRenderer background;

		[SerializeField, NotNull] private OfferwallButtonPositions _offerwallButtonPositions;
		public OfferwallButtonPositions offerwallButtonPositions => _offerwallButtonPositions;
		
		[NotNull] public Ferr2DT_PathTerrain menuTerrain;

		[NotNull] public AudioSource backgroundAudio;
		[NotNull] public Utils.AudioBinding audioBinding;
		[NotNull] public GameObject splashGo;
		[NotNull] public GameObject smokeGo;
		
		[NotNull] public RectTransform canvasForeground;
		
		[SerializeField, NotNull] TakeScreenshot takeScreenshotPrefab;

		[SerializeField, NotNull] private Camera _mainCamera;
		public Camera mainCamera => _mainCamera;
	 
		[NotNull] public Shader optimizedUIDefaultShader;
		[NotNull] public Shader carPartShader;
		[NotNull] public Shader spine2ColorShader;
		public Utils.Audio coinCollectSound;
		[NotNull] public LoadingCoverBinding loadingCoverBinding;

		[SerializeField, NotNull] CarAudioDataSO _defaultCarDriveAudio;
		public CarAudioDataSO defaultCarDriveAudio => _defaultCarDriveAudio;
		
		public void Awake() {
			// Runs before the enabled check below.
			TestingShortcuts.init();
			
			if (Application.isEditor) {
				// Editor-only object named "Performance" carrying PerformanceTest.
				new GameObject("Performance").AddComponent<PerformanceTest>();
			}

			// Mobile players never get the screenshot tool, even with shortcuts enabled.
			if (TestingShortcuts.enabled
				&& (
					Application.isEditor
					|| Application.platform == RuntimePlatform.WindowsPlayer
					|| Application.platform == RuntimePlatform.OSXPlayer
					|| Application.platform == RuntimePlatform.LinuxPlayer
				)
			) Instantiate(takeScreenshotPrefab);
		}
	}
}
