// Stand-in for the Unity player: loads the loader scene, runs frames until the first screen is open,
// prints the game's log and the open screen, then clicks each UI object named on the command line in turn.
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using Assets.Code.Cars.Customizable;
using UnityEngine;

namespace Player {
  public static class Program {
    public static int Main(string[] args) {
      var flavor = Environment.GetEnvironmentVariable("GAME_FLAVOR");
      if (!string.IsNullOrEmpty(flavor)) FKRsGeneratedBuildInfo.flavor = Enum.Parse<GameFlavor>(flavor);
      Debug.isDebugBuild = Environment.GetEnvironmentVariable("DEVELOPMENT_BUILD") == "1";
      var run = Run.start();
      Console.WriteLine($"Open screen: {run.openScreen}");
      foreach (var name in args) {
        if (!run.click(name)) {
          Console.WriteLine($"No active object named '{name}' to click.");
          return 1;
        }
        Console.WriteLine($"Clicked {name}. Open screen: {run.openScreen}");
      }
      return 0;
    }
  }

  /// <summary>The game started as the player starts it, with what a person does to it.</summary>
  public class Run {
    public const int maxFrames = 60 * 60;

    /// <summary>Loads the loader scene and runs frames until a screen is open (or a minute has passed);
    /// `saved` first writes what earlier sessions left in PlayerPrefs. Like a new process, it starts with the game's
    /// cache of car part models empty.</summary>
    public static Run start(Action saved = null) {
      Host.reset(saved);
      foreach (var t in typeof(CarPartBinding).Assembly.GetTypes().Where(typeof(CarPartBinding).IsAssignableFrom))
        ((IDictionary) typeof(CarPartModel<>).MakeGenericType(t).GetField("cache", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
      Scenes.register();
      UnityEngine.SceneManagement.SceneManager.LoadScene(Scenes.loader);
      var run = new Run();
      run.stepUntilOpen(null);
      return run;
    }

    /// <summary>The names of the screens and gates that are open, the top one first.</summary>
    public string openScreen => string.Join(", ", Scenes.openScreens().Select(go => go.name));

    /// <summary>Clicks the active object of that name as a touch would, then runs frames until the open screen changes or settles.</summary>
    public bool click(string name) {
      var go = Host.allObjects().Where(g => g.activeInHierarchy && g.name == name).LastOrDefault();
      if (!go) return false;
      var before = openScreen;
      Host.click(go);
      stepUntilOpen(before);
      return true;
    }

    void stepUntilOpen(string before) {
      for (var frame = 0; frame < maxFrames; frame++) {
        Host.step();
        if (frame >= 30 && openScreen != "" && openScreen != before) { Host.step(30); return; }
      }
    }
  }
}
