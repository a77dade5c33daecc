using Xunit;
public class SmokeTests
{
    [Fact]
    public void Starts()
    {
        var p = new Player("--assets", "/tmp/sa");
        Assert.Contains("追番主页", p.Show("TopBar"));
    }
}
