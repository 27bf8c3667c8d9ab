using System.Linq;
using Assets.Code;
using Player;
using UnityEngine;
using Xunit;

public class StartTests {
  [Fact]
  public void theGameWaitsBehindTheLegalGatesThenOpensTheStartScreen() {
    var run = Run.start();
    Assert.Equal("consentGate", run.openScreen);
    Assert.True(run.click("agree"));
    Assert.Equal("ageGate", run.openScreen);
    Assert.True(run.click("confirm"));
    Assert.StartsWith("start", run.openScreen);
  }

  [Theory]
  [InlineData(GameFlavor.Pony)]
  [InlineData(GameFlavor.Advanced)]
  public void eachFlavorOpensItsStartScreenAfterTheGates(GameFlavor flavor) {
    FKRsGeneratedBuildInfo.flavor = flavor;
    try {
      var run = Run.start();
      Assert.True(run.click("agree"));
      Assert.True(run.click("confirm"));
      Assert.Equal("start", run.openScreen);
    }
    finally { FKRsGeneratedBuildInfo.flavor = GameFlavor.FKR; }
  }

  static AudioSource settings(Run run) {
    Assert.True(run.click("agree") && run.click("confirm") && run.click("settings"));
    return Object.FindObjectOfType<Main>().backgroundAudio;
  }
  static void tapMusic() { Assert.True(Host.click(Host.allObjects().Last(g => g.activeInHierarchy && g.name == "music"))); Host.step(); }

  // Two starts in one process: the second holds the music setting that the earlier sessions saved (off),
  // and the first start's subscribers are gone: turning the music on plays only the second start's music.
  [Fact]
  public void aSecondStartSeesExactlyWhatTheEarlierSessionsSaved() {
    var first = settings(Run.start());
    tapMusic();
    Assert.False(first.isPlaying);
    var music = settings(Run.start(() => PlayerPrefs.SetInt("music-enabled", 0)));
    Assert.False(music.isPlaying);
    tapMusic();
    Assert.True(music.isPlaying);
    Assert.False(first.isPlaying);
  }
}
