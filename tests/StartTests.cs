using Xunit;

public class StartTests
{
    [Fact]
    public void StartShowsFingerModeAndKeepsPlayerId()
    {
        Game.Start();
        string ui = Game.Type("frames 3; ui");
        Assert.Contains("icon-finger-mode [square-icon selected]", ui);
        Assert.Contains("Reducer(Clone)", Game.Type("scene LiveList"));
    }

    [Fact]
    public void RunTestsCommand()
    {
        var (code, output) = Game.Run("run_tests");
        Assert.Equal(0, code);
        Assert.Contains("saveLoad", output);
        Assert.Equal(1, Game.Run("run_tests bogus").code);
    }
}
