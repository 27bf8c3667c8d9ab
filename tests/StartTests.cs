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
}
