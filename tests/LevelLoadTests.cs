/*
 * Registers a scene for the first world's level 1 that builds the level with disableWhileLoading
 * set. The test then taps agree, confirm and start, and checks that the play screen is open and
 * the level object is active again.
 */
using Assets.Code;
using Assets.Code.Screens;
using Player;
using UnityEngine;
using Xunit;

/// <summary>A level saved switched off while it loads, started from the start screen.</summary>
public class LevelLoadTests {
  [Fact]
  public void aLevelSwitchedOffWhileLoadingOpensWithThePlayScreenAndIsSwitchedBackOn() {
    var run = Run.start(() => Host.registerScene(Content.levelScene(Content.worlds[0], 1), () => {
      Scenes.buildLevel();
      Scenes.set(GameObject.Find("Level").GetComponent<Level>(), "disableWhileLoading", true);
    }));
    foreach (var name in new[] { "agree", "confirm", "start" }) Assert.True(run.click(name), $"{name} on {run.openScreen}");
    Assert.Equal("play", run.openScreen);
    Assert.True(PlayScreen.instance.isSome);
    Assert.True(Level.instance.gameObject.activeSelf);
  }
}
