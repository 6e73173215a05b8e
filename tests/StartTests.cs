/*
 * Checks a first start on a preset settings file, then the program's command-line modes, which run
 * as separate processes and are judged by exit code and printed text.
 */
using System.IO;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartShowsFingerModeAndKeepsPlayerId()
    {
        string p = Directory.CreateTempSubdirectory().FullName, f = p + "/PipeGame/settings.json";
        Directory.CreateDirectory(p + "/PipeGame");
        File.WriteAllText(f, "{\"serverAddress\": \"h\"}");
        Game.Start(p);
        string ui = Game.Type("frames 3; ui"), s = Game.Type("scene"), id = SystemHolder.instance.playerId.ToString();
        Assert.Contains("icon-finger-mode [square-icon selected]", ui);
        Assert.Contains("LiveList/CollectableItem(Clone) (3.00, 0.00, -4.00)", s);
        Assert.Contains("LiveList/Reducer(Clone) (-4.00, 0.00, -1.00)", s);
        Assert.DoesNotContain("GreenSlate", s);
        Assert.DoesNotContain("PipeHologram(Clone)/Mesh", s);
        // A second start on the same profile must keep the player id, and the settings file must
        // then hold that id alongside the original "h" address.
        Game.Start(p);
        Assert.Equal(id, SystemHolder.instance.playerId.ToString());
        Assert.Contains(id, File.ReadAllText(f));
        Assert.Contains("\"h\"", File.ReadAllText(f));
        // serverAddress is a number here, yet the separate run must still read and print the
        // stored id.
        File.WriteAllText(f, "{\"playerId\": \"" + id + "\", \"serverAddress\": 5}");
        Assert.Contains("player id: " + id, Game.Run("run_game", "frames 1", p).output);
    }

    [Fact]
    public void RunTestsCommand()
    {
        // With no name every test runs, saveLoad included; a name runs only that test, and an
        // unknown name exits with 1.
        var (code, output) = Game.Run("run_tests");
        Assert.Equal(0, code);
        Assert.Contains("PASS saveLoad", output);
        (code, output) = Game.Run("run_tests collect");
        Assert.Equal(0, code);
        Assert.Contains("PASS collect", output);
        Assert.DoesNotContain("saveLoad", output);
        Assert.Equal(1, Game.Run("run_tests bogus").code);
    }

    [Fact]
    public void InspectPadding()
    {
        var (code, o) = Game.Run("inspect_padding PlayerData");
        Assert.Equal(0, code);
        Assert.Contains("PlayerData: 40 bytes\n     0   16  id (NetUid)\n    16   12  position (Vec3f)", o);
        Assert.DoesNotContain("Prop:", o);
        Assert.Contains("Prop: ", Game.Run("inspect_padding").output);
        Assert.Equal(1, Game.Run("inspect_padding Bogus").code);
    }
}
