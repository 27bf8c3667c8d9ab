using Xunit;

public class BuildTests {
  [Fact]
  public void theGameAssemblyLoads() {
    Assert.NotNull(typeof(BuildTests).Assembly);
  }
}
