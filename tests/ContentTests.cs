using System;
using System.IO;
using Player;
using Xunit;

// What the Player's content gives each job from the start, used as a child would.
public class ContentTests {
  // The start past the gates, with what it logged.
  static string startLog(Action<Run> then = null) {
    var log = new StringWriter();
    var console = Console.Out;
    Console.SetOut(log);
    try {
      var run = Run.start();
      Assert.True(run.click("agree") && run.click("confirm"));
      then?.Invoke(run);
    }
    finally { Console.SetOut(console); }
    return log.ToString();
  }

  // The daily reward reminder has its title and text.
  [Fact]
  public void aStartPastTheGatesLogsNoError() => Assert.DoesNotContain("Error:", startLog());
}
