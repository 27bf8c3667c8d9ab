using System.Collections;
using System.Collections.Generic;
using System.IO;
using Assets.Code.Screens;
using static Assets.Code.Screens.PlayScreen.Init;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using UnityEngine;

public class TakeScreenshot : MonoBehaviour, IMB_Update, IMB_Start {
	public bool portrait = false;
	private bool takingScreenshot = false;
	private int startNumber = 1;

	public void Update() {
		if (Input.GetKeyDown(KeyCode.K))
			StartCoroutine(ScreenshotEncode());
		if (Input.GetKeyDown(KeyCode.P) && !takingScreenshot)
			StartCoroutine(ScreenshotMultiRes());
		if (Input.GetKeyDown(KeyCode.U) && !takingScreenshot) {
			// this is only available for playscreen
			var ps = PlayScreen.instance;
			if (ps.isSome) {
				// manage controls here because of unity2018 object bleeding into pixi!
				var levelInit = ps.get;
				var lastControls = levelInit.getActiveControls;
				levelInit.setControlsActive(false, false, false);
				levelInit.playUIInit.pauseButtonGO.SetActive(false);
				var routine = ScreenshotEncode().afterThis(() => {
					levelInit.setControlsActive(lastControls);
					levelInit.playUIInit.pauseButtonGO.SetActive(true);
				});
				StartCoroutine(routine);
			} else if (Log.d.isInfo()) Log.d.info($"Screenshots without UI is only available on {nameof(PlayScreen)}");
		}
	}

	IEnumerator ScreenshotMultiRes() {
		takingScreenshot = true;
		var lastTimescale = Time.timeScale;
		Time.timeScale = 0f;
		foreach (var size in screenshotSizes) {
			var w = Mathf.RoundToInt(size.x);
			var h = Mathf.RoundToInt(size.y);
			if (portrait) {
				var tmp = w;
				w = h;
				h = tmp;
			}
			Screen.SetResolution(w, h, false);
			yield return null;
			yield return StartCoroutine(ScreenshotEncodeV3(w, h));
			startNumber--;
		}
		Time.timeScale = lastTimescale;
		takingScreenshot = false;
	}

	public List<Vector2> screenshotSizes = new List<Vector2> {
		new Vector2(2208f, 1242f),
			new Vector2(1334f, 750f),
			new Vector2(1136, 640),
			new Vector2(1024, 768),
			new Vector2(960, 640),
			new Vector2(1280, 800),
			new Vector2(1024, 600),
			new Vector2(800, 480),
	};

	public void Start() {
		Directory.CreateDirectory($"{Application.dataPath}/../Screenshots");
	}

	public static string ScreenShotName(int width, int height) {
		return $"{Application.dataPath}/../Screenshots/{width}x{height}_";
	}

	IEnumerator ScreenshotEncode() {
		// wait for graphics to render
		yield return new WaitForEndOfFrame();

		// create a texture to pass to encoding
		var width = Screen.width;
		var height = Screen.height;
		var texture = new Texture2D(width, height, TextureFormat.RGB24, false);

		// put buffer into texture
		texture.ReadPixels(new Rect(0f, 0f, width, height), 0, 0);
		texture.Apply();

		// split the process up--ReadPixels() and the GetPixels() call inside of the encoder are both pretty heavy
		yield return null;

		var bytes = texture.EncodeToPNG();
		// save our test image (could also upload to WWW)
		var filename = fileName(width, height);
		File.WriteAllBytes(filename, bytes);

		// Tell unity to delete the texture, by default it seems to keep hold of it and memory crashes will occur after too many screenshots.
		UnityEngine.Debug.Log(string.Format("Took screenshot to: {0}", filename));
		DestroyObject(texture);
	}

	IEnumerator ScreenshotEncodeV3(int w, int h) {
		var file = fileName(w, h);
		yield return new WaitForEndOfFrame();
		var rt = new RenderTexture(w, h, 24);
		var screenShot = new Texture2D(w, h, TextureFormat.RGB24, false);
		var cameras = Camera.allCameras;

		for (var i = 0; i < cameras.Length; i++) {
			var camera = cameras[i];
			camera.targetTexture = rt;
			camera.Render();
			camera.targetTexture = null;
			camera = null;
		}
		cameras = null;

		RenderTexture.active = rt;
		screenShot.ReadPixels(new Rect(0f, 0f, w, h), 0, 0);

		Camera.main.targetTexture = null;
		RenderTexture.active = null;
		Destroy(rt);

		yield return null;
		var bytes = screenShot.EncodeToPNG();
		File.WriteAllBytes(file, bytes);
		Destroy(screenShot);
	}

	string fileName(int w, int h) {
		var name = ScreenShotName(w, h);
		var num = startNumber;
		while (File.Exists($"{name}{num}.png")) {
			num++;
		}
		startNumber = num + 1;
		return $"{name}{num}.png";
	}
}
