/*
 * Drives the example scene in process through Game.Type, whose text commands give back UI and
 * scene dumps, and asserts on that text, on World data and on behaviours found in the scene.
 * SaveLoad and Multiplayer also run the program as separate processes through Game.Run. In-process
 * tests begin with Game.Start because the engine state they touch is static.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;
using I = InventoryItemPrototypeId;

public class SceneTests
{
    static string T(string c) => Game.Type(c);
    static string Click(string at) => T($"aim {at}; frames 1; click 0; frames 3; ui");
    /// <summary>
    /// Matches the dumps' number format with two decimals and the invariant culture, so F(-4) is
    /// "-4.00" whatever the machine's locale.
    /// </summary>
    static string F(float v) => v.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
    static void Give(params I[] items) { foreach (var i in items) Game.world.data.inventory.add(i, 1); }

    [Fact]
    public void SaveLoad()
    {
        // One profile folder serves every run and start in this test. m holds the Vertical axis
        // for 30 frames, presses U and dumps ui and scene, and the checks expect the player at (0,
        // 1, 0), not where the walk ended.
        string p = Directory.CreateTempSubdirectory().FullName, m = "axis Vertical 1; frames 30; axis Vertical 0; key U; frames 2; ui; scene";
        Assert.Equal(0, Game.Run("run_game", "key U; frames 2", p).code); // no save yet: nothing to load
        Game.Start(p);
        T("frames 2; key Y; frames 1");
        Click("3 0.5 -4");
        string s = T(m);
        Assert.Contains("\nPlayer (0.00, 1.00, 0.00)", s);
        // DeltaAngle folds the yaw into -180 to 180, so a read-back of 359.5 becomes -0.5 and
        // passes, as 0.5 does.
        Assert.InRange(Mathf.DeltaAngle(0, SystemHolder.instance.playerObject.transform.eulerAngles.y), -1, 1);
        Assert.Contains("CollectableItem(Clone) (3.00", s);
        Assert.DoesNotContain("GreenSlate-item", s);
        Game.Start(p);
        Assert.Contains("\nPlayer (0.00, 1.00, 0.00)", T(m));
        // a client that could not connect still saves where the player stands
        File.WriteAllText(p + "/PipeGame/settings.json", "{\"serverAddress\": \"127.0.0.1\"}");
        Game.Start(p);
        Assert.Contains("\nPlayer (0.00, 1.00, 0.92)", T("frames 1; key J; frames 1; axis Vertical 1; frames 12; axis Vertical 0; key Y; frames 1; " + m));
    }

    [Fact]
    public async Task Multiplayer()
    {
        string p = Directory.CreateTempSubdirectory().FullName;
        Directory.CreateDirectory(p + "/PipeGame");
        File.WriteAllText(p + "/PipeGame/settings.json", "{\"serverAddress\": \"127.0.0.1\"}");
        var host = Task.Run(() => Game.Run("run_game", "key H; " + string.Concat(Enumerable.Repeat("frames 30; scene OtherPlayer; ", 16))));
        Thread.Sleep(1500);
        string c = Game.Run("run_game", "frames 60; key J; frames 60; aim 3 0.5 -4; frames 1; click 0; frames 60; ui; scene; key L; frames 2; scene", p).output;
        Assert.Contains("item-name: Green Slate", c);
        Assert.Contains("OtherPlayer(Clone) (0.00, 1.00, 0.00)", c);
        // c holds two scene dumps, one before key L and one after. There is one match in all, and
        // that match is required just above, so the dump after L no longer lists the other player.
        Assert.Single(Regex.Matches(c, @"OtherPlayer\(Clone\) \("));
        Assert.Contains("LiveList/OtherPlayer(Clone)", (await host).output);
    }

    [Fact]
    public unsafe void Finger()
    {
        Game.Start();
        string u = T("frames 3; aim 3 0.5 -4; frames 1; ui") + Click("3 0.5 -4");
        Assert.Contains("LMB: Collect Green Slate", u);
        Assert.Contains("item-name: Green Slate\n        item-count: 1", u);
        u = Click("-3 0.8 3.4") + T("scene Pipes(Clone)/Socket0/Filled/");
        Assert.Contains("item-count: 0", u);
        Assert.Contains("LMB: Take Green Slate", u);
        Assert.Contains("Filled/Item", u);
        u = Click("-3 0.8 3.4");
        Assert.Contains("item-count: 1", u);
        Assert.Contains("LMB: Insert Green Slate", u);
        // The pointer leads into the prop's data, so the test sets storedCount directly instead of
        // feeding the machine.
        var pm = Object.FindObjectOfType<PipeMakerBehaviour>().tryGetProp();
        pm->data.itemMaker.storedCount = 2;
        Click("3.4 0.2 0.7");
        Assert.Equal(3, pm->data.itemMaker.recipeIndex);
        Assert.Equal(0, pm->data.itemMaker.storedCount);
        Assert.Contains("Recipe3/Selected", T("frames 12; scene Selected"));
        pm->data.itemMaker.storedCount = 2;
        u = Click("3.4 0.5 1");
        Assert.Contains("item-name: Yellow Slate\n        item-count: 2", u);
        Assert.Equal(0, pm->data.itemMaker.storedCount);
    }

    [Fact]
    public void Research()
    {
        Game.Start();
        T("frames 1; key Y; frames 1");
        Give(I.GreenSlate, I.BlueSlate, I.RedSlate, I.YellowSlate);
        string u = "";
        // x takes -3, -1, 1, 3, one click per node along z 3.4. u keeps only the last output, so
        // the toolbar check reads the state after all four.
        for (int x = -3; x < 4; x += 2)
            u = T("frames 1") + Click(x + " 0.8 3.4");
        Assert.Contains("icon-platform-mode [square-icon]\n      Label: 3\n    icon-move-mode [square-icon]\n      Label: 4\n    icon-disintegrator-mode [square-icon]\n      Label: 5", u);
        Assert.Contains("mode-text: Disintegrator", T("key Alpha5; frames 1; ui"));
        Assert.Contains("mode-text: Platform", T("key Alpha3; frames 1; ui"));
        T("key Alpha1; frames 1");
        u = Click("-3 0.8 3.4");
        Assert.Contains("item-count: 1", u);
        Assert.Contains("icon-pipe-mode", u);
        u = T("key Alpha2; frames 1; key U; frames 3; ui");
        Assert.DoesNotContain("pipe-mode", u);
        Assert.Contains("finger-mode [square-icon selected]", u);
    }

    [Fact]
    public unsafe void Level()
    {
        Game.Start();
        string s = T("frames 1; scene LevelGenerator/");
        // A second generator made here must match the scene's level door for door, so the test
        // relies on generate(5, 5) giving the same layout each time.
        var sys = new LevelGeneratorSystem();
        sys.generate(5, 5);
        var doors = new List<string>();
        for (int y = 0; y < 5; ++y)
            for (int x = 0; x < 5; ++x)
            {
                string c = $"LevelGenerator/chunk_{x}_{y}";
                // Chunks are 90 apart, with y on the world x axis and x on z, so chunk_2_1 must be
                // at (90.00, 0.00, 180.00).
                Assert.Contains($"{c} ({F(y * 90)}, 0.00, {F(x * 90)})", s);
                int open = Enumerable.Range(0, 4).Count(d => sys.getOpen(x, y, (Direction) d));
                Assert.Equal(open, Regex.Matches(s, c + "/Door.Open").Count);
                Assert.Equal(4 - open, Regex.Matches(s, c + "/Door.Closed").Count);
                // Only Right and Down are recorded, so a door shared by two neighbours is listed
                // once, 45 out. For example, chunk_0_0 open to the right gives (0.00, 0.00,
                // 45.00).
                if (sys.getOpen(x, y, Direction.Right))
                    doors.Add($"({F(y * 90)}, 0.00, {F(x * 90 + 45)})");
                if (sys.getOpen(x, y, Direction.Down))
                    doors.Add($"({F(y * 90 + 45)}, 0.00, {F(x * 90)})");
            }
        // Keeps the position after the first space of each LevelDoor line. Both lists are sorted
        // because the dump order differs from the loop order.
        var placed = s.Split('\n').Where(l => l.Contains("LevelDoor")).Select(l => l[(l.IndexOf(' ') + 1)..]);
        Assert.Equal(doors.Order(), placed.Order());
        var r = new List<string>();
        for (int i = 0; i < Game.world.props.slabs.size; ++i)
        {
            Prop* p = Game.world.props.slabs.get(i);
            // x > 9 leaves out the starting Reducer at x -4, so exactly one generated Reducer must
            // remain, at a SpawnN location.
            if (p->prototypeId == PropPrototypeId.Reducer && p->position.x > 9)
                r.Add($"({F(p->position.x)}, {F(p->position.y)}, {F(p->position.z)})");
        }
        Assert.Single(r);
        Assert.Matches(@"MachineLocations/Spawn\d " + Regex.Escape(r[0]), s);
    }

    [Fact]
    public void DoorItem()
    {
        Game.Start();
        Give(I.Scrap);
        string u = T("frames 3; aim 3.4 0.8 -1; frames 1; ui");
        Assert.Contains("LMB: Insert Scrap", u);
        Assert.Contains("DoorLeaf", T("scene DoorSingleItem"));
        Click("3.4 0.8 -1");
        Assert.DoesNotContain("DoorLeaf", T("scene DoorSingleItem"));
        Click("3.4 0.8 -1");
        Assert.Contains("DoorLeaf", T("scene DoorSingleItem"));
        // {itemName} is filled with the held item's name, so "Put {itemName}" with Scrap gives
        // "Put Scrap".
        var s = Object.FindObjectOfType<DoorSingleItemBehaviour>().openSocket;
        s.customInsertText = "Put {itemName}";
        Assert.Equal("Put Scrap", s.GetVerb());
    }

    [Fact]
    public void Helpers()
    {
        Game.Start();
        var g = new GameObject("m");
        g.SetActive(false);
        var f = g.AddComponent<MeshFilter>();
        Mesh off = f.mesh = new Mesh(), on = new Mesh();
        var m = g.AddComponent<MeshChangeIndicator>();
        var c = new GameObject("c").AddComponent<ChildGameobjectEnablerIndicator>();
        var item = new GameObject("i");
        item.transform.SetParent(c.transform);
        (m.target, m.onMesh, m.childIndicators) = (f, on, new BaseIndicator[] { c });
        g.SetActive(true);
        var b = new GameObject("b").AddComponent<BaseIndicator>();
        b.childIndicators = new BaseIndicator[] { m };
        // SetState passes down childIndicators from b to m to c: m swaps the filter to onMesh and
        // c enables its child item, and false undoes both.
        b.SetState(true);
        Assert.Same(on, f.mesh);
        Assert.True(item.activeSelf);
        b.SetState(false);
        Assert.Same(off, f.mesh);
        Assert.False(item.activeSelf);
        var q = new GameObject("q").AddComponent<BaseSequenceIndicator>();
        q.SetState(true);
        q.SetState(false);
        TextWriter log = new StringWriter(), stdout = System.Console.Out;
        System.Console.SetOut(log);
        T("frames 1");
        System.Console.SetOut(stdout);
        Assert.Contains("q playing its FromSequence", log.ToString());
        Assert.DoesNotContain("ToSequence", log.ToString());

        var sp = new GameObject("s").AddComponent<PrefabSpawner>();
        (sp.prefabs, sp.quantityOfEach) = (new[] { item, g }, 2);
        // Two prefabs with 2 each make 4 children, and the second Generate still leaves 4, not 8.
        sp.Generate();
        sp.Generate();
        var rm = g.AddComponent<RandomMeshOnStart>();
        rm.meshOptions = new[] { on };
        T("frames 1");
        Assert.Equal(4, sp.transform.childCount);
        Assert.Same(on, f.mesh);
        // !rm uses UnityEngine.Object's bool conversion, which is false once destroyed, so the
        // component must be gone after applying its only mesh.
        Assert.True(!rm);
    }
}
