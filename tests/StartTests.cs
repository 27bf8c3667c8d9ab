using Player;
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
}
